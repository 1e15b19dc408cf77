/*
 * Strongly typed accessors for icons embedded in this assembly under the resource base name given
 * below. One ResourceManager is created on first use and shared by every property. Each property
 * looks up the key equal to its own name on every get and casts the object to Icon. The properties
 * fall into two families: two-digit keys _01 to _36, and three-digit keys _011 to _019 and _110 to
 * _115.
 */
using System.Drawing;
using System.Resources;

namespace BRITEZA.RENRILIN.AddIns
{
    /// <summary>
    /// 强类型资源类：策略图标(_01-_36)和个股图标(_011-_019、_110-_115)
    /// </summary>
    internal class Resource
    {
        /// <summary>
        /// Null until the first ResourceManager get; afterwards every lookup reuses this instance.
        /// </summary>
        static ResourceManager resourceManager;

        /// <summary>
        /// Lazy accessor; the manager only reads the assembly's resources once a lookup needs them.
        /// </summary>
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    // The base name must match the embedded .resources name exactly. Renaming the
                    // class or namespace does not change this string, so the two must be kept in
                    // step by hand, or lookups throw MissingManifestResourceException.
                    resourceManager = new ResourceManager("BRITEZA.RENRILIN.AddIns.Resource", typeof(Resource).Assembly);
                }
                return resourceManager;
            }
        }

        /// <summary>
        /// GetObject uses the current UI culture and returns null for an unknown key, so a missing
        /// icon gives null rather than an exception. A resource of another type makes the cast
        /// throw InvalidCastException.
        /// </summary>
        internal static Icon _01 { get { return (Icon)ResourceManager.GetObject("_01"); } }
        internal static Icon _02 { get { return (Icon)ResourceManager.GetObject("_02"); } }
        internal static Icon _03 { get { return (Icon)ResourceManager.GetObject("_03"); } }
        internal static Icon _04 { get { return (Icon)ResourceManager.GetObject("_04"); } }
        internal static Icon _05 { get { return (Icon)ResourceManager.GetObject("_05"); } }
        internal static Icon _06 { get { return (Icon)ResourceManager.GetObject("_06"); } }
        internal static Icon _07 { get { return (Icon)ResourceManager.GetObject("_07"); } }
        internal static Icon _08 { get { return (Icon)ResourceManager.GetObject("_08"); } }
        internal static Icon _09 { get { return (Icon)ResourceManager.GetObject("_09"); } }
        internal static Icon _10 { get { return (Icon)ResourceManager.GetObject("_10"); } }
        internal static Icon _11 { get { return (Icon)ResourceManager.GetObject("_11"); } }
        internal static Icon _12 { get { return (Icon)ResourceManager.GetObject("_12"); } }
        internal static Icon _13 { get { return (Icon)ResourceManager.GetObject("_13"); } }
        internal static Icon _14 { get { return (Icon)ResourceManager.GetObject("_14"); } }
        internal static Icon _15 { get { return (Icon)ResourceManager.GetObject("_15"); } }
        internal static Icon _16 { get { return (Icon)ResourceManager.GetObject("_16"); } }
        internal static Icon _17 { get { return (Icon)ResourceManager.GetObject("_17"); } }
        internal static Icon _18 { get { return (Icon)ResourceManager.GetObject("_18"); } }
        internal static Icon _19 { get { return (Icon)ResourceManager.GetObject("_19"); } }
        internal static Icon _20 { get { return (Icon)ResourceManager.GetObject("_20"); } }
        internal static Icon _21 { get { return (Icon)ResourceManager.GetObject("_21"); } }
        internal static Icon _22 { get { return (Icon)ResourceManager.GetObject("_22"); } }
        internal static Icon _23 { get { return (Icon)ResourceManager.GetObject("_23"); } }
        internal static Icon _24 { get { return (Icon)ResourceManager.GetObject("_24"); } }
        internal static Icon _25 { get { return (Icon)ResourceManager.GetObject("_25"); } }
        internal static Icon _26 { get { return (Icon)ResourceManager.GetObject("_26"); } }
        internal static Icon _27 { get { return (Icon)ResourceManager.GetObject("_27"); } }
        internal static Icon _28 { get { return (Icon)ResourceManager.GetObject("_28"); } }
        internal static Icon _29 { get { return (Icon)ResourceManager.GetObject("_29"); } }
        internal static Icon _30 { get { return (Icon)ResourceManager.GetObject("_30"); } }
        internal static Icon _31 { get { return (Icon)ResourceManager.GetObject("_31"); } }
        internal static Icon _32 { get { return (Icon)ResourceManager.GetObject("_32"); } }
        internal static Icon _33 { get { return (Icon)ResourceManager.GetObject("_33"); } }
        internal static Icon _34 { get { return (Icon)ResourceManager.GetObject("_34"); } }
        internal static Icon _35 { get { return (Icon)ResourceManager.GetObject("_35"); } }
        internal static Icon _36 { get { return (Icon)ResourceManager.GetObject("_36"); } }
        /// <summary>
        /// Three-digit keys are separate entries from the two-digit ones: "_011" and "_11" name
        /// different icons.
        /// </summary>
        internal static Icon _011 { get { return (Icon)ResourceManager.GetObject("_011"); } }
        internal static Icon _012 { get { return (Icon)ResourceManager.GetObject("_012"); } }
        internal static Icon _013 { get { return (Icon)ResourceManager.GetObject("_013"); } }
        internal static Icon _014 { get { return (Icon)ResourceManager.GetObject("_014"); } }
        internal static Icon _015 { get { return (Icon)ResourceManager.GetObject("_015"); } }
        internal static Icon _016 { get { return (Icon)ResourceManager.GetObject("_016"); } }
        internal static Icon _017 { get { return (Icon)ResourceManager.GetObject("_017"); } }
        internal static Icon _018 { get { return (Icon)ResourceManager.GetObject("_018"); } }
        internal static Icon _019 { get { return (Icon)ResourceManager.GetObject("_019"); } }
        /// <summary>
        /// From here the keys carry a leading 1 (_110 to _115), continuing after _019.
        /// </summary>
        internal static Icon _110 { get { return (Icon)ResourceManager.GetObject("_110"); } }
        internal static Icon _111 { get { return (Icon)ResourceManager.GetObject("_111"); } }
        internal static Icon _112 { get { return (Icon)ResourceManager.GetObject("_112"); } }
        internal static Icon _113 { get { return (Icon)ResourceManager.GetObject("_113"); } }
        internal static Icon _114 { get { return (Icon)ResourceManager.GetObject("_114"); } }
        /// <summary>
        /// Adding an icon needs both a resource entry and a property here with exactly the same key
        /// string.
        /// </summary>
        internal static Icon _115 { get { return (Icon)ResourceManager.GetObject("_115"); } }
    }
}
