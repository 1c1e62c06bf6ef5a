using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace BraveTo.SunBurn.Framework.System.Serialization
{
    #region SerializationHelper

    /// <summary>
    /// Saves and loads objects as XML. Strings, primitives and enums are stored as text, structures
    /// field by field; other objects and lists keep their concrete type, IFullSerializable objects
    /// add their own data, lists their items.
    /// </summary>
    public static class SerializationHelper
    {
        /// <summary>
        /// Element names are encoded with XmlConvert.EncodeLocalName on both write and read, so any
        /// member name round-trips.
        /// </summary>
        private const string TypeAttribute = "Type";
        private const string ItemElement = "Item";
        private const string RootElement = "Object";
        private const BindingFlags StructFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;


        #region Public interface

        /// <summary>
        /// Stores a field's value (a null value is not stored).
        /// </summary>
        public static void SerializeFieldOrEnum<T>( ref T field, SerializationData info, string name )
        {
            // A null field writes no element, so DeserializeField returns default(T) for it.
            if ( field != null )
                info.Element.Add( ToElement( name, field ) );
        }


        /// <summary>
        /// Reads a stored value; the type's default when it was not stored.
        /// </summary>
        public static T DeserializeField<T>( SerializationData info, string name )
        {
            // The name must be encoded the same way ToElement encoded it, or the element is not
            // found.
            XElement element = info.Element.Element( XmlConvert.EncodeLocalName( name ) );
            return element == null ? default( T ) : (T)FromElement( element, typeof( T ) );
        }


        /// <summary>
        /// Reads a stored enum value; the enum's default when it was not stored.
        /// </summary>
        public static T DeserializeEnum<T>( SerializationData info, string name )
        {
            return DeserializeField<T>( info, name );
        }


        /// <summary>
        /// Saves an object to an XML string.
        /// </summary>
        public static string SaveToXml( object obj )
        {
            return ToElement( RootElement, obj ).ToString();
        }


        /// <summary>
        /// Saves an object as XML to a stream (the stream stays open).
        /// </summary>
        public static void SaveToStream( object obj, Stream stream )
        {
            ToElement( RootElement, obj ).Save( stream );
        }


        /// <summary>
        /// Loads an object from an XML string.
        /// </summary>
        public static T LoadFromXml<T>( string xml )
        {
            return (T)FromElement( XElement.Parse( xml ), typeof( T ) );
        }

        #endregion


        #region Implementation

        private static XElement ToElement( string name, object value )
        {
            XElement element = new XElement( XmlConvert.EncodeLocalName( name ) );
            if ( value == null )
                return element;

            Type type = value.GetType();
            // The invariant culture keeps numbers readable on machines whose culture uses another
            // decimal separator.
            if ( value is string || type.IsPrimitive || type.IsEnum )
                element.Value = Convert.ToString( value, CultureInfo.InvariantCulture );
            else if ( type.IsValueType )
            {
                // Structures get no Type attribute and are rebuilt from the declared type. Private
                // fields are written too.
                foreach ( FieldInfo field in type.GetFields( StructFields ) )
                    element.Add( ToElement( field.Name, field.GetValue( value ) ) );
            }
            else
            {
                // Without this attribute FromElement treats a reference-type element as null. This
                // is exactly how a null value is written.
                element.SetAttributeValue( TypeAttribute, type.AssemblyQualifiedName );

                if ( value is IFullSerializable )
                    ( (IFullSerializable)value ).GetObjectData( new SerializationData( element ) );
                else if ( value is IList )
                {
                    // a plain list's items name their type, since the list does not
                    bool untyped = ItemType( type ) == typeof( object );
                    foreach ( object item in (IList)value )
                    {
                        XElement itemElement = ToElement( ItemElement, item );
                        // A null item is written as an empty element with no Type. It reads back
                        // as null, but as an empty string in a string list.
                        if ( item != null && untyped )
                            itemElement.SetAttributeValue( TypeAttribute, item.GetType().AssemblyQualifiedName );
                        element.Add( itemElement );
                    }
                }
            }
            return element;
        }


        private static object FromElement( XElement element, Type type )
        {
            XAttribute typeName = element.Attribute( TypeAttribute );
            if ( typeName != null )
            {
                // only a type of the expected kind; in an untyped place, only a kind that this helper writes
                Type stored = Type.GetType( typeName.Value, true );
                if ( !type.IsAssignableFrom( stored ) || ( type == typeof( object ) && !( stored.IsValueType || stored == typeof( string )
                    || typeof( IFullSerializable ).IsAssignableFrom( stored ) || typeof( IList ).IsAssignableFrom( stored ) ) ) )
                    throw new InvalidDataException( "Stored type " + stored + " is not a " + type + "." );
                type = stored;
            }

            if ( type == typeof( string ) )
                return element.Value;
            if ( type.IsEnum )
                return Enum.Parse( type, element.Value );
            if ( type.IsPrimitive )
                return Convert.ChangeType( element.Value, type, CultureInfo.InvariantCulture );
            // Matches the empty, attribute-less element ToElement writes for null.
            if ( !type.IsValueType && typeName == null )
                return null;

            // Arrays cannot be grown with Add, so they are sized from the Item count and filled by
            // index.
            object value = type.IsArray
                ? Array.CreateInstance( type.GetElementType(), element.Elements( ItemElement ).Count() )
                : Activator.CreateInstance( type, true );
            // value holds a boxed structure, so FieldInfo.SetValue changes the box that is
            // returned. An unboxed copy would lose these writes.
            if ( type.IsValueType )
            {
                foreach ( FieldInfo field in type.GetFields( StructFields ) )
                {
                    XElement child = element.Element( XmlConvert.EncodeLocalName( field.Name ) );
                    // A field with no stored element keeps its default, so older data still loads
                    // after fields are added.
                    if ( child != null )
                        field.SetValue( value, FromElement( child, field.FieldType ) );
                }
            }
            else if ( value is IFullSerializable )
                ( (IFullSerializable)value ).SetObjectData( new SerializationData( element ) );
            else if ( value is IList )
            {
                // For a non-generic list this is object, so every item needs its own Type
                // attribute, as ToElement writes.
                Type itemType = ItemType( type );
                int index = 0;
                foreach ( XElement item in element.Elements( ItemElement ) )
                {
                    if ( type.IsArray )
                        ( (IList)value )[index++] = FromElement( item, itemType );
                    else
                        ( (IList)value ).Add( FromElement( item, itemType ) );
                }
            }
            return value;
        }


        private static Type ItemType( Type listType )
        {
            if ( listType.IsArray )
                return listType.GetElementType();
            // A generic list's first type argument is taken as its item type.
            return listType.IsGenericType ? listType.GetGenericArguments()[0] : typeof( object );
        }

        #endregion
    }

    #endregion
}
