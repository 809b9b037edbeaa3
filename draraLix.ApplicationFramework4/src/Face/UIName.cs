/*
 * A key/title pair for UI items in which only Name counts: equality, ordering and hash code all
 * ignore Title.
 */
using System;
namespace draraLix.ApplicationFramework4.Face
{
    public struct UIName : IEquatable<UIName>, IComparable<UIName>
    {
        public readonly string Name;
        public readonly string Title;

        public UIName(string name, string title)
        {
            Name = name;
            Title = title;
        }

        public bool Equals(UIName other)
        {
            // For example, ("Ribbon.Tab.Home", "x") equals ("Ribbon.Tab.Home", "y").
            return Name.Equals(other.Name);
        }

        public int CompareTo(UIName other)
        {
            return Name.CompareTo(other.Name);
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is UIName && Equals((UIName)obj);
        }

        public static readonly UIName Empty = new UIName(string.Empty, string.Empty);
    }
}
