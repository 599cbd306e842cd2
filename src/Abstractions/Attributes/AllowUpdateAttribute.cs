using Kelpie.Abstractions.Interfaces;

namespace Kelpie.Abstractions.Attributes
{
    /// <summary>
    /// Autorise l'opération Update sur le type de donnée qui porte l'attribut.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AllowUpdateAttribute : Attribute, IAllowAttribute
    {
    }
}
