/*
 * Declares an attribute allowed only on assemblies and usable more than once.
 */
using System;

namespace vc.cppcli.attributes.l
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : System.Attribute
    {
        /// <summary>
        /// The name argument is discarded, since nothing is stored.
        /// </summary>
        public CppInlineNamespaceAttribute(string name)
        {
        }
    }
}
