using Kelpie.Abstractions.Interfaces;

namespace Kelpie.Abstractions.Attributes
{
    /// <summary>
    /// Autorise l'opération Delete sur le type de donnée qui porte l'attribut.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AllowDeleteAttribute : Attribute, IAllowAttribute
    {
    }
}
