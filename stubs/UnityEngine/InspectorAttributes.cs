// Stand-in for Unity's inspector and editor attributes that src/ carries; they change nothing at run time.
using System;

namespace UnityEngine
{
    /// <summary>
    /// This derives straight from Attribute; Unity's HeaderAttribute derives from
    /// PropertyAttribute.
    /// </summary>
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    public class SpaceAttribute : Attribute
    {
    }

    public class ExecuteInEditMode : Attribute
    {
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
            this.oldName = oldName;
        }

        public string oldName { get; }
    }
}
