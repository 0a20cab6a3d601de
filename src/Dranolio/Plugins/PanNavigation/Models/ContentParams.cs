/*
 * Base request for showing content: the key that selects a definition in ContentManagerBase, plus
 * an open callback and a close callback that takes a bool.
 */
using System;

namespace Dranolio.Plugins.PanNavigation.Models
{
    public class ContentParams
    {
        public ContentParams()
        {
        }

        public ContentParams(string contentType)
        {
            ContentType = contentType;
        }

        public string ContentType { get; set; }
        public Action<bool> CloseCallback { get; set; }
        public Action OpenCallback { get; set; }
    }
}
