namespace Kelpie.Abstractions.Interfaces
{
    /// <summary>
    /// Attribut qui autorise une opération sur un type de donnée.
    /// </summary>
    public interface IAllowAttribute
    {
    }
}
