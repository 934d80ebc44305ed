/*
 * Attribute that labels a class, at most once, with a menu group name; the constructor sets the
 * value and the property can replace it.
 */
using System;

namespace PetriNetBase
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class MenuGroupNameAttribute : Attribute
    {
        private string menuGroupName;
        public string MenuGroupName
        {
            get { return menuGroupName; }
            set { menuGroupName = value; }
        }

        public MenuGroupNameAttribute(string _menuGroupName)
        {
            menuGroupName = _menuGroupName;
        }
    }   
}
