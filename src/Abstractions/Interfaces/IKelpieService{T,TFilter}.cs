namespace Kelpie.Abstractions.Interfaces
{
    /// <summary>
    /// Service de CRUD sur un type de donnée, avec la lecture et la suppression selon un filtre.
    /// </summary>
    public interface IKelpieService<T, TFilter> : IKelpieService<T>, IKelpieRead<T, TFilter>, IKelpieDelete<T, TFilter> where T : IKelpieData where TFilter : IKelpieFilter
    {
    }
}
