using System;
using System.Xml.Linq;

namespace BraveTo.SunBurn.Framework.System.Serialization
{
    #region SerializationData

    /// <summary>
    /// Holds the named values of one serialized object (an XML element).
    /// </summary>
    public class SerializationData
    {
        /// <summary>
        /// Constructor - wraps the element that holds the object's values.
        /// </summary>
        internal SerializationData( XElement element )
        {
            _Element = element;
        }


        /// <summary>
        /// Element that holds the object's values, one child element per value.
        /// </summary>
        internal XElement Element
        {
            get { return _Element; }
        }
        private XElement _Element;
    }

    #endregion
}
