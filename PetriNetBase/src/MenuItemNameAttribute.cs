/*
 * Attribute that labels a class, at most once, with a menu item name; the constructor sets it and
 * the property can replace it.
 */
using System;

namespace PetriNetBase
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class MenuItemNameAttribute : Attribute
    {
        private string menuItemName;
        public string MenuItemName
        {
            get { return menuItemName; }
            set { menuItemName = value; }
        }

        public MenuItemNameAttribute(string _menuItemName)
        {
            menuItemName = _menuItemName;
        }
    }   
}
