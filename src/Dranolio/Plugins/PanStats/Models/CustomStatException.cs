/*
 * Exception whose message names the given type as not numerical.
 */
using System;

namespace Dranolio.Plugins.PanStats.Models
{
    public class CustomStatException : Exception
    {
        public CustomStatException(Type type) : base(string.Format("Given Type: {0} is NOT numerical", type.Name))
        {
        }
    }
}
