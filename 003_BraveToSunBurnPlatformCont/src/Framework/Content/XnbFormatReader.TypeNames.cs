using System;
using System.Collections.Generic;

namespace BraveTo.SunBurn.Framework.Content
{
    /// <summary>
    /// Shifts the type names written by the xna game studio 4.0 content pipeline into the names
    /// of the types this framework reads them with.
    /// </summary>
    public partial class XnbFormatReader
    {
        #region Type names

        const string XnaNamespace = "Microsoft.Xna.Framework.";
        const string FrameworkNamespace = "BraveTo.SunBurn.Framework.";


        /// <summary>
        /// Splits a list of bracketed type names ("[a, asm],[b, asm]") into the names within the
        /// outer brackets, keeping inner brackets and array dimension commas inside each name.
        /// </summary>
        /// <param name="types">The bracketed type names.</param>
        /// <param name="typenames">Receives each name in order.</param>
        static void ExtractNextTypename(string types, List<string> typenames)
        {
            int start = types.IndexOf('[');
            if (start < 0)
                return;

            int depth = 0;
            for (int i = start; i < types.Length; i++)
            {
                if (types[i] == '[')
                {
                    depth++;
                }
                else if (types[i] == ']' && --depth == 0)
                {
                    typenames.Add(types.Substring(start + 1, i - start - 1));
                    ExtractNextTypename(types.Substring(i + 1), typenames);
                    return;
                }
            }
        }


        /// <summary>
        /// Shifts one pipeline type name ("{0}" standing in for its type arguments) into the name
        /// Type.GetType finds from this assembly: xna types become this framework's types, system and
        /// framework types lose their assembly part, other (user) types keep their assembly's name.
        /// </summary>
        /// <param name="typename">The pipeline type name, possibly assembly qualified.</param>
        /// <returns>The user reflective type name.</returns>
        static string ShiftPipelineNameToUserReflectiveSpace(string typename)
        {
            //split off the assembly part at the first comma outside brackets
            string assembly = null;
            int depth = 0;
            for (int i = 0; i < typename.Length; i++)
            {
                if (typename[i] == '[')
                {
                    depth++;
                }
                else if (typename[i] == ']')
                {
                    depth--;
                }
                else if (typename[i] == ',' && depth == 0)
                {
                    assembly = typename.Substring(i + 1).Split(',')[0].Trim();
                    typename = typename.Substring(0, i).Trim();
                    break;
                }
            }

            //split off the type arguments and array dimensions
            int suffixstart = typename.IndexOfAny(new char[] { '{', '[' });
            string suffix = suffixstart < 0 ? string.Empty : typename.Substring(suffixstart);
            string name = suffixstart < 0 ? typename : typename.Substring(0, suffixstart);

            if (name.StartsWith(XnaNamespace))
                return ShiftXnaName(name.Substring(XnaNamespace.Length)) + suffix;

            if (assembly == null || name.StartsWith("System.") || name.StartsWith(FrameworkNamespace))
                return name + suffix;

            return name + suffix + ", " + assembly;
        }


        /// <summary>
        /// Finds this framework's type for an xna type name given without "Microsoft.Xna.Framework.":
        /// math types ("Vector3") are primitives, others ("Graphics.Texture2D", "Content.ListReader`1")
        /// the type of that name within the same area ("Graphics.Textures.Texture2D", "Content.Readers.ListReader`1").
        /// </summary>
        /// <param name="name">The xna type name without its root namespace.</param>
        /// <returns>The full name of the framework type.</returns>
        static string ShiftXnaName(string name)
        {
            int dot = name.IndexOf('.');
            if (dot < 0)
                return FrameworkNamespace + "Primitives." + name;

            string area = FrameworkNamespace + name.Substring(0, dot);
            string typename = name.Substring(name.LastIndexOf('.') + 1);
            if (typename == "SpriteFont")
                typename = "Font";

            foreach (Type type in typeof(XnbFormatReader).Assembly.GetTypes())
            {
                if (!type.IsNested && type.Name == typename && (type.Namespace + ".").StartsWith(area + "."))
                    return type.FullName;
            }

            return area + "." + typename;
        }

        #endregion
    }
}
