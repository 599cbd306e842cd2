namespace Kelpie.Abstractions.Attributes
{
    /// <summary>
    /// Marque un service de données que DiscoverKelpieServices enregistre.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class KelpieServiceAttribute : Attribute
    {
    }
}
