using System;

namespace PetriNetBase
{
    /// <summary>
    /// The author of a plug-in, shown by the editor's about box.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class AddinAuthorAttribute : Attribute
    {
        public string Author { get; set; }

        public AddinAuthorAttribute(string author)
        {
            Author = author;
        }
    }
}
