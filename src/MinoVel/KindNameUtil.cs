/*
 * Maps a type, or an object's runtime type, to a short kind name: null gives null, five listed
 * types give the identifier written in source, and any other type gives Type.Name.
 */
using SyraVo;
using System;
namespace MinoVel
{
    public static class KindNameUtil
    {


        public static string KindName(this Type type)
        {
            if (type == null)
            {
                return null;
            }
            // Each check uses nameof, which returns the identifier as written here; the Type.Name
            // fallback gives generic types an arity suffix such as List`1.
            if (type == typeof(tri3d_t))
            {
                return nameof(tri3d_t);
            }
            if (type == typeof(dvec3d_t))
            {
                return (nameof(dvec3d_t));
            }
            if (type == typeof(box2d_t))
            {
                return nameof(box2d_t);
            }
            if (type == typeof(vec3d_t))
            {
                return nameof(vec3d_t);
            }
            if (type == typeof(vec2d_t))
            {
                return nameof(vec2d_t);
            }
            return type.Name;
        }

        /// <summary>
        /// A Type held in an object-typed variable binds to this overload, so it returns the name
        /// of the Type object's own class, not the type it describes.
        /// </summary>
        public static string KindName(this object src)
        {
            if (src == null)
            {
                return null;
            }
            return src.GetType().KindName();
        }


    }
}
