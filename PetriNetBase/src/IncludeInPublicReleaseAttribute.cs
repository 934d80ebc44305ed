using System;

namespace PetriNetBase
{
    /// <summary>
    /// Tells whether a plug-in belongs to the public release.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class IncludeInPublicReleaseAttribute : Attribute
    {
        public bool Include { get; set; }

        public IncludeInPublicReleaseAttribute(bool include)
        {
            Include = include;
        }
    }
}
