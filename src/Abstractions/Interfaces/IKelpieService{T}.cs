namespace Kelpie.Abstractions.Interfaces
{
    /// <summary>
    /// Service de CRUD sur un type de donnée.
    /// </summary>
    public interface IKelpieService<T> : IKelpieCreate<T>, IKelpieRead<T>, IKelpieUpdate<T>, IKelpieDelete<T> where T : IKelpieData
    {
    }
}
