using Kelpie.Abstractions.Interfaces;

namespace Kelpie.Abstractions.Attributes
{
    /// <summary>
    /// Autorise l'opération Read sur le type de donnée qui porte l'attribut.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AllowReadAttribute : Attribute, IAllowAttribute
    {
    }
}
