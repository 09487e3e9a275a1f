/*
 * Stand-in for the maker's DraviBex.Serialization library, which is not available here: marks a
 * definitions list with the name of the sheet page it is loaded from. Nothing here reads it.
 */
using System;

namespace DraviBex.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public class GooglePageRefAttribute : Attribute
    {
        public GooglePageRefAttribute(string pageName)
        {
        }
    }
}
