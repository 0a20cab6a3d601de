/*
 * Popup request whose equality and hash depend on ContentType alone. Two requests for the same
 * content therefore compare equal whatever their callbacks, navigation type, flags or sorting
 * order.
 */
using System;
using UnityEngine;

namespace Dranolio.Plugins.PanNavigation.Models
{
    public class PopupParams : ContentParams, IEquatable<PopupParams>
    {
        public Action<GameObject, Action> CustomOpeningAnimation;
        public bool ForceShow;
        public bool ShowBackgroundImage;

        public PopupParams(string contentType, NavigationType navigationType = NavigationType.Queue, Action<GameObject, Action> customOpeningAnimation = null, bool forceShow=false,bool showBackgroundImage=true)
        {
            ForceShow = forceShow;
            ContentType = contentType;
            NavigationType = navigationType;
            CustomOpeningAnimation = customOpeningAnimation;
            ShowBackgroundImage = showBackgroundImage;
        }

        public NavigationType NavigationType { get; set; }
        /// <summary>
        /// Not set by the constructor, so it starts at 0.
        /// </summary>
        public int SortingOrder { get; set; }

        #region Equals
        public bool Equals(PopupParams other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return ContentType == other.ContentType;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Equals(object) also requires the exact same runtime type, while the typed Equals
            // does not. A PopupParams and an AsyncPopupParams with the same content type are equal
            // through IEquatable but not through this overload.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((PopupParams) obj);
        }

        public override int GetHashCode()
        {
            // Throws NullReferenceException when ContentType is null. Changing ContentType after
            // the object is stored in a hash-based collection changes its hash.
            return ContentType.GetHashCode();
        }
        #endregion
    }
}
