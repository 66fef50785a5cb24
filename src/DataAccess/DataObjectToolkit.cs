/*
 * Static helpers that read, write, copy, search and print the tagged attributes of IDataObject
 * instances. They check for the optional interfaces a given object implements: read access, write
 * access, attribute modify and dictionary access. Getters come in threes: an out-bool form does
 * the work, a default-value form builds on it, and a bare form passes zero or null as the default.
 * Copies take one of three routes: a broker route that walks IDataObjectReadAccess, a value route
 * that sends each IDataAttributeValue through SetAttribute, and a factory route with include and
 * exclude tag sets and a shared bulk-data budget. GetStoredVRInformation supplies the
 * representation codes that steer every copy and the nested search.
 */
#region Using Directives

using System;
using System.Collections;
using System.Reflection;
using System.Globalization;
using System.Text;

using Zentevik.EvvaVex.Private.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Collections.Generic;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Dictionary;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;
using Zentevik.EvvaVex.Public.Utilities.Base;

#endregion

namespace Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess{
    /// <summary>
    /// Holds no instance state. Apart from the Copy delegate, the nullDataObject text and the
    /// brokers reached through BrokerUtilities, the methods work only on their arguments and the
    /// objects those arguments lead to.
    /// </summary>
    public class DataObjectToolkit
    {
        #region Constructors

        /// <summary>
        /// Runs once, before any member of the class is used, and binds Copy. Any failure here
        /// makes every later access to the class throw TypeInitializationException: a missing
        /// assembly, a missing type, or a method that does not match CopyBulk.
        /// </summary>
        static DataObjectToolkit()
        {
            string ourAssemblyName = typeof (DataObjectToolkit).Assembly.FullName;
            // IndexOf finds the comma that ends this assembly's simple name, and Substring keeps
            // that comma and everything after it (the version, culture and public-key-token part).
            // The companion assembly is therefore loaded with the same identity suffix under the
            // private base name.
            int index = ourAssemblyName.IndexOf(',');
            string buildingBlockAssemblyName = 
                "Zentevik.EvvaVex.Private.Base" + ourAssemblyName.Substring(index);

            // Loading by full name binds to exactly that identity, and Assembly.Load throws if no
            // such assembly can be found or loaded.
            Assembly buildingBlockAssembly = Assembly.Load(buildingBlockAssemblyName);
            // Assembly.GetType with only a name returns null rather than throwing when the type is
            // absent, so a missing type shows up as a failure on the GetMethod call below.
            Type bulkDataUtil = 
                buildingBlockAssembly.GetType("Zentevik.EvvaVex.Private.Base.DataAccess.Bulk.BulkDataUtil");
            // The lookup accepts only a public static overload taking two IBulkData parameters,
            // which is the shape CopyBulk declares: source first, target second.
            Type[] types = new Type[] {typeof (IBulkData), typeof (IBulkData)};
            MethodInfo copyMethod = bulkDataUtil.GetMethod(
                "BulkDataCopyTo",
                BindingFlags.Public | BindingFlags.Static,
                null,
                types,
                null);
            // The static MethodInfo is turned into a typed delegate once, so each bulk copy in
            // CopyAttributes is a direct delegate call rather than a reflective Invoke.
            Copy = (CopyBulk)Delegate.CreateDelegate(typeof (CopyBulk), copyMethod);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// A null data object yields null instead of an exception. Callers of this form therefore
        /// cannot tell a null object from an absent tag or a tag without a value; the overload
        /// below makes that distinction.
        /// </summary>
        public static IDataAttributeValue GetAttributeValue(IDataObject dataObject, uint tag)
        {
            if (dataObject == null)
            {
                return null;
            }

            return dataObject.GetAttributeValue(tag);
        }

        /// <summary>
        /// Separates three outcomes that all return null from the two-argument form. A value found
        /// gives attributePresent true; a tag held without a value gives true with null; a null
        /// object or an absent tag gives false. HasAttribute is consulted only on the null path, so
        /// a found value costs one lookup.
        /// </summary>
        public static IDataAttributeValue GetAttributeValue(IDataObject dataObject, uint tag, out bool attributePresent)
        {
            IDataAttributeValue val = GetAttributeValue(dataObject, tag);

            attributePresent = true;

            if (val == null)
            {
                attributePresent = dataObject != null && dataObject.HasAttribute(tag);
            }

            return val;
        }

        /// <summary>
        /// Reads an attribute stored as any of the four 16- or 32-bit integer representations and
        /// returns it as int, or 0 when nothing usable is found. The representation comes from
        /// dictionary access first, then from the object's data dictionary, and finally from the
        /// runtime type of the attribute value. A stored UInt32 above int.MaxValue is cast without
        /// a check: under default unchecked arithmetic, 4000000000 comes back as -294967296.
        /// </summary>
        public static int GetIntegerValue(IDataObject dataObject, uint tag)
        {
            int val = 0;
            // Once failed is true, the value-based lookup at the end of the method is skipped.
            // That happens even when the representation found was not one of the four integers, in
            // which case val stays 0. Only a NotUsed representation sets it back to false.
            bool failed = false;
            if (dataObject is IDataObjectDictionaryAccess)
            {
                failed = true;
                // Representation.GetStoredPMSRepresentation reports the representation recorded
                // for the tag. The typed getters called in the cases below return 0 when the tag
                // is absent or has no value, so a tag described by the metadata but never set
                // yields 0.
                PmsRepresentation rep = Representation.GetStoredPMSRepresentation(dataObject, tag);
                switch (rep)
                {
                    case PmsRepresentation.UInt32:
                        val = (int)DataObjectToolkit.GetUInt32Value(dataObject, tag);
                        break;
                    case PmsRepresentation.Int32:
                        val = DataObjectToolkit.GetInt32Value(dataObject, tag);
                        break;
                    case PmsRepresentation.UInt16:
                        val = DataObjectToolkit.GetUInt16Value(dataObject, tag);
                        break;
                    case PmsRepresentation.Int16:
                        val = DataObjectToolkit.GetInt16Value(dataObject, tag);
                        break;
                    // NotUsed means no representation is recorded for the tag, so the value-based
                    // lookup below decides instead.
                    case PmsRepresentation.NotUsed:
                        failed = false;
                        break;
                    default:
                        break;
                }
            }
            else if (dataObject is IGetDataDictionary)
            {
                // Objects without dictionary access but with a data dictionary are resolved
                // through that dictionary's attribute definition for the tag. A null dictionary or
                // a missing definition leaves rep at NotUsed and failed at false, so those tags
                // also go to the value-based lookup.
                IDataDictionary dict = ((IGetDataDictionary)dataObject).Dictionary;
                IDataAttributeDefinition dad = null;

                if (dict != null)
                {
                    dad = dict.AttributeDefinition[tag];
                }

                PmsRepresentation rep = PmsRepresentation.NotUsed;

                if (dad != null)
                {
                    // The definition stores its representation as an integer code, and failed is
                    // set only once a definition has been found.
                    rep = (PmsRepresentation)dad.Representation;
                    failed = true;
                }

                switch (rep)
                {
                    case PmsRepresentation.UInt32:
                        val = (int)DataObjectToolkit.GetUInt32Value(dataObject, tag);
                        break;
                    case PmsRepresentation.Int32:
                        val = DataObjectToolkit.GetInt32Value(dataObject, tag);
                        break;
                    case PmsRepresentation.UInt16:
                        val = DataObjectToolkit.GetUInt16Value(dataObject, tag);
                        break;
                    case PmsRepresentation.Int16:
                        val = DataObjectToolkit.GetInt16Value(dataObject, tag);
                        break;
                    case PmsRepresentation.NotUsed:
                        failed = false;
                        break;
                    default:
                        break;
                }

            }

            // This block runs for objects that implement neither interface, or when the metadata
            // gave NotUsed. The representation then comes from the value's runtime interfaces, and
            // each cast below matches the interface that GetPMSRepresentation reported. A null
            // data object skips the block and returns 0.
            if (!failed && dataObject != null)
            {
                IDataAttributeValue attr = dataObject.GetAttributeValue(tag);

                // A tag that is absent and a tag held without a value both give 0 here.
                if (attr == null)
                {
                    return 0;
                }

                PmsRepresentation rep = Representation.GetPMSRepresentation(attr);

                switch (rep)
                {
                    case PmsRepresentation.UInt32:
                        val = (int) ((IUInt32) attr).Value;
                        break;
                    case PmsRepresentation.Int32:
                        val = ((IInt32) attr).Value;
                        break;
                    case PmsRepresentation.UInt16:
                        val = ((IUInt16) attr).Value;
                        break;
                    case PmsRepresentation.Int16:
                        val = ((IInt16) attr).Value;
                        break;
                    // Any non-integer representation, such as a string or double, leaves val at 0;
                    // it is not converted.
                    default:
                        break;
                }
            }

            return val;
        }

        #region ByteArray

        /// <summary>
        /// def is returned only when the tag counts as absent. A tag that is present but has no
        /// value returns whatever GetByte produced (null or an empty array), not def.
        /// </summary>
        public static byte[] GetByteArrayValue(IDataObject dataObject, uint tag, byte[] def)
        {
            bool attributePresent;
            byte[] val = GetByteArrayValue(dataObject, tag, out attributePresent);


            if (!attributePresent)
            {
                val = def;
            }

            return val;
        }

        /// <summary>
        /// Sets the pattern every typed getter below follows. present is true when the read-access
        /// call returns a non-empty array; otherwise HasAttribute decides, so a tag held without a
        /// value reports present with a null or empty result. An object that does not implement
        /// IDataObjectReadAccess reports absent even if it holds the tag. The array is returned
        /// exactly as GetByte produced it; it does not go through CloneArray.
        /// </summary>
        public static byte[] GetByteArrayValue(IDataObject dataObject, uint tag, out bool present)
        {
            present = false;
            byte[] val = null;


            if (dataObject != null)
            {
                var dataObjectReadAccess = dataObject as IDataObjectReadAccess;
                if (dataObjectReadAccess != null)
                {
                    val = dataObjectReadAccess.GetByte(tag);
                    // An empty array alone does not count as present. For example, if GetByte
                    // returns byte[0] for a tag the object does not hold, HasAttribute gives false
                    // and the def overload substitutes its default.
                    if (val != null && val.Length > 0)
                    {
                        present = true;
                    }
                    else
                    {
                        present = dataObject.HasAttribute(tag);
                    }
                }
            }

            return val;
        }

        /// <summary>
        /// The typed null selects the def overload, so an absent tag gives null.
        /// </summary>
        public static byte[] GetByteArrayValue(IDataObject dataObject, uint tag)
        {
            return GetByteArrayValue(dataObject, tag, (byte[]) null);
        }

        #endregion ByteArray

        #region Int16

        /// <summary>
        /// Scalar getters read the whole stored array and take element 0; any further elements are
        /// ignored. For example, a stored {5, 9} returns 5 with present set to true.
        /// </summary>
        public static short GetInt16Value(IDataObject dataObject, uint tag, out bool present)
        {
            present = false;
            short val = 0;


            if (dataObject != null)
            {
                var dataObjectReadAccess = dataObject as IDataObjectReadAccess;
                if (dataObjectReadAccess != null)
                {
                    short[] vals = dataObjectReadAccess.GetInt16(tag);

                    if (vals != null && vals.Length > 0)
                    {
                        present = true;
                        val = vals[0];
                    }
                    else
                    {
                        // A tag set without a value still reports present. After
                        // SetAttributeNoValue, GetInt16Value(obj, tag, (short)7) therefore returns
                        // 0, not 7.
                        present = dataObject.HasAttribute(tag);
                    }
                }
            }

            return val;
        }

        /// <summary>
        /// def applies only when present is false: the object is null, lacks IDataObjectReadAccess,
        /// or does not hold the tag.
        /// </summary>
        public static short GetInt16Value(IDataObject dataObject, uint tag, short def)
        {
            bool attributePresent;
            short val = GetInt16Value(dataObject, tag, out attributePresent);


            if (!attributePresent)
            {
                val = def;
            }

            return val;
        }

        /// <summary>
        /// Bare form; absent and valueless tags both give 0.
        /// </summary>
        public static short GetInt16Value(IDataObject dataObject, uint tag)
        {
            return GetInt16Value(dataObject, tag, (short) 0);
        }

        #endregion Int16

        #region Int16 Array

        /// <summary>
        /// Array form of the Int16 getter: it keeps every element and returns the stored array
        /// itself, under the same non-empty-or-HasAttribute rule for present.
        /// </summary>
        public static short[] GetInt16ArrayValue(IDataObject dataObject, uint tag, out bool present)
        {
            present = false;
            short[] val = null;


            if (dataObject != null)
            {
                var dataObjectReadAccess = dataObject as IDataObjectReadAccess;
                if (dataObjectReadAccess != null)
                {
                    val = dataObjectReadAccess.GetInt16(tag);
                    if (val != null && val.Length > 0)
                    {
                        present = true;
                    }
                    else
                    {
                        present = dataObject.HasAttribute(tag);
                    }
                }
            }
    
            return val;
        }

        /// <summary>
        /// Only an absent tag yields def; an empty stored array with the tag present is returned as
        /// it is.
        /// </summary>
        public static short[] GetInt16ArrayValue(IDataObject dataObject, uint tag, short[] def)
        {
            bool attributePresent;
            short[] val = GetInt16ArrayValue(dataObject, tag, out attributePresent);

            if (!attributePresent)
            {
                val = def;
            }
      
            return val;
        }

        /// <summary>
        /// Returns null for an absent tag, so callers must check for null before using Length.
        /// </summary>
        public static short[] GetInt16ArrayValue(IDataObject dataObject, uint tag)
        {
            return GetInt16ArrayValue(dataObject, tag, (short[]) null);
        }

        #endregion Int16 Array

        #region UInt16

        /// <summary>
        /// Unsigned 16-bit scalar read, taking element 0 of GetUInt16. GetIntegerValue widens this
        /// result to int, which never loses information.
        /// </summary>
        public static ushort GetUInt16Value(IDataObject dataObject, uint tag, out bool present)
        {
            present = false;
            ushort val = 0;


            if (dataObject != null)
            {
                var dataObjectReadAccess = dataObject as IDataObjectReadAccess;
                if (dataObjectReadAccess != null)
                {
                    ushort[] vals = dataObjectReadAccess.GetUInt16(tag);

                    if (vals != null && vals.Length > 0)
                    {
                        present = true;
                        val = vals[0];
                    }
                    else
                    {
                        present = dataObject.HasAttribute(tag);
                    }
                }
            }

            return val;
        }

        /// <summary>
        /// def replaces the result only when the tag is absent; a tag held without a value gives 0.
        /// </summary>
        public static ushort GetUInt16Value(IDataObject dataObject, uint tag, ushort def)
        {
            bool attributePresent;
            ushort val = GetUInt16Value(dataObject, tag, out attributePresent);

            if (!attributePresent)
            {
                val = def;
            }


            return val;
        }

        /// <summary>
        /// Bare form that passes a typed zero, so absent tags give 0.
        /// </summary>
        public static ushort GetUInt16Value(IDataObject dataObject, uint tag)
        {
            return GetUInt16Value(dataObject, tag, (ushort) 0);
        }

        #endregion UInt16

        #region UInt16 Array

        /// <summary>
        /// Array form of GetUInt16; null or empty results fall back to HasAttribute for present.
        /// </summary>
        public static ushort[] GetUInt16ArrayValue(IDataObject dataObject, uint tag, out bool present)
        {
            present = false;
            ushort[] val = null;


            if (dataObject != null)
            {
                var dataObjectReadAccess = dataObject as IDataObjectReadAccess;
                if (dataObjectReadAccess != null)
                {
                    val = dataObjectReadAccess.GetUInt16(tag);
                    if (val != null && val.Length > 0)
                    {
                        present = true;
                    }
                    else
                    {
                        present = dataObject.HasAttribute(tag);
                    }
                }
            }
    
            return val;
        }

        /// <summary>
        /// An empty array held under a present tag is returned instead of def.
        /// </summary>
        public static ushort[] GetUInt16ArrayValue(IDataObject dataObject, uint tag, ushort[] def)
        {
            bool attributePresent;
            ushort[] val = GetUInt16ArrayValue(dataObject, tag, out attributePresent);

            if (!attributePresent)
            {
                val = def;
            }
      
            return val;
        }

        /// <summary>
        /// Null for an absent tag.
        /// </summary>
        public static ushort[] GetUInt16ArrayValue(IDataObject dataObject, uint tag)
        {
            return GetUInt16ArrayValue(dataObject, tag, (ushort[]) null);
        }

        #endregion UInt16 Array

        #region Int32

        /// <summary>
        /// Signed 32-bit scalar read, taking element 0 of GetInt32; GetIntegerValue uses it for
        /// Int32 representations.
        /// </summary>
        public static int GetInt32Value(IDataObject dataObject, uint tag, out bool present)
        {
            present = false;
            int val = 0;


            if (dataObject != null)
            {
                var dataObjectReadAccess = dataObject as IDataObjectReadAccess;
                if (dataObjectReadAccess != null)
                {
                    int[] vals = dataObjectReadAccess.GetInt32(tag);

                    if (vals != null && vals.Length > 0)
                    {
                        present = true;
                        val = vals[0];
                    }
                    else
                    {
                        present = dataObject.HasAttribute(tag);
                    }
                }
            }

            return val;
        }

        /// <summary>
        /// def is used only when present is false.
        /// </summary>
        public static int GetInt32Value(IDataObject dataObject, uint tag, int def)
        {
            bool attributePresent;
            int val = GetInt32Value(dataObject, tag, out attributePresent);


            if (!attributePresent)
            {
                val = def;
            }

            return val;
        }

        /// <summary>
        /// Bare form: absent or valueless tags give 0.
        /// </summary>
        public static int GetInt32Value(IDataObject dataObject, uint tag)
        {
            return GetInt32Value(dataObject, tag, 0);
        }

        #endregion Int32

        #region Int32 Array

        /// <summary>
        /// Array form of GetInt32, returning the stored array unchanged.
        /// </summary>
        public static int[] GetInt32ArrayValue(IDataObject dataObject, uint tag, out bool present)
        {
            present = false;
            int[] val = null;


            if (dataObject != null)
            {
                var dataObjectReadAccess = dataObject as IDataObjectReadAccess;
                if (dataObjectReadAccess != null)
                {
                    val = dataObjectReadAccess.GetInt32(tag);
                    if (val != null && val.Length > 0)
                    {
                        present = true;
                    }
                    else
                    {
                        present = dataObject.HasAttribute(tag);
                    }
                }
            }
    
            return val;
        }

        /// <summary>
        /// def is used only when the tag is absent.
        /// </summary>
        public static int[] GetInt32ArrayValue(IDataObject dataObject, uint tag, int[] def)
        {
            bool attributePresent;
            int[] val = GetInt32ArrayValue(dataObject, tag, out attributePresent);

            if (!attributePresent)
            {
                val = def;
            }
      
            return val;
        }

        /// <summary>
        /// Null when the tag is absent.
        /// </summary>
        public static int[] GetInt32ArrayValue(IDataObject dataObject, uint tag)
        {
            return GetInt32ArrayValue(dataObject, tag, (int[]) null);
        }

        #endregion Int32 Array

        #region UInt32

        /// <summary>
        /// Unsigned 32-bit scalar read, taking element 0 of GetUInt32. GetIntegerValue casts this
        /// result to int without a range check.
        /// </summary>
        public static uint GetUInt32Value(IDataObject dataObject, uint tag, out bool present)
        {
            present = false;
            uint val = 0;


            if (dataObject != null)
            {
                var dataObjectReadAccess = dataObject as IDataObjectReadAccess;
                if (dataObjectReadAccess != null)
                {
                    uint[] vals = dataObjectReadAccess.GetUInt32(tag);

                    if (vals != null && vals.Length > 0)
                    {
                        present = true;
                        val = vals[0];
                    }
                    else
                    {
                        present = dataObject.HasAttribute(tag);
                    }
                }
            }

            return val;
        }

        /// <summary>
        /// def is used only when present is false; a tag held without a value gives 0.
        /// </summary>
        public static uint GetUInt32Value(IDataObject dataObject, uint tag, uint def)
        {
            bool attributePresent;
            uint val = GetUInt32Value(dataObject, tag, out attributePresent);

            if (!attributePresent)
            {
                val = def;
            }


            return val;
        }

        /// <summary>
        /// Bare form that returns 0 for absent tags.
        /// </summary>
        public static uint GetUInt32Value(IDataObject dataObject, uint tag)
        {
            return GetUInt32Value(dataObject, tag, 0);
        }

        #endregion UInt32

        #region UInt32 Array

        /// <summary>
        /// Array form of GetUInt32, with the usual rule for present.
        /// </summary>
        public static uint[] GetUInt32ArrayValue(IDataObject dataObject, uint tag, out bool present)
        {
            present = false;
            uint[] val = null;


            if (dataObject != null)
            {
                var dataObjectReadAccess = dataObject as IDataObjectReadAccess;
                if (dataObjectReadAccess != null)
                {
                    val = dataObjectReadAccess.GetUInt32(tag);
                    if (val != null && val.Length > 0)
                    {
                        present = true;
                    }
                    else
                    {
                        present = dataObject.HasAttribute(tag);
                    }
                }
            }
    
            return val;
        }

        /// <summary>
        /// def is used only when the tag is absent.
        /// </summary>
        public static uint[] GetUInt32ArrayValue(IDataObject dataObject, uint tag, uint[] def)
        {
            bool attributePresent;
            uint[] val = GetUInt32ArrayValue(dataObject, tag, out attributePresent);

            if (!attributePresent)
            {
                val = def;
            }
      
            return val;
        }

        /// <summary>
        /// Null when the tag is absent.
        /// </summary>
        public static uint[] GetUInt32ArrayValue(IDataObject dataObject, uint tag)
        {
            return GetUInt32ArrayValue(dataObject, tag, (uint[]) null);
        }

        #endregion UInt32 Array

        #region Int64

        /// <summary>
        /// 64-bit scalar read, taking element 0 of GetInt64. GetIntegerValue does not consult it,
        /// so Int64 attributes give 0 there.
        /// </summary>
        public static long GetInt64Value(IDataObject dataObject, uint tag, out bool present)
        {
            present = false;
            long val = 0;


            if (dataObject != null)
            {
                var dataObjectReadAccess = dataObject as IDataObjectReadAccess;
                if (dataObjectReadAccess != null)
                {
                    long[] vals = dataObjectReadAccess.GetInt64(tag);

                    if (vals!=null && vals.Length > 0)
                    {
                        present = true;
                        val = vals[0];
                    }
                    else
                    {
                        present = dataObject.HasAttribute(tag);
                    }
                }
            }

            return val;
        }

        /// <summary>
        /// def is used only when present is false.
        /// </summary>
        public static long GetInt64Value(IDataObject dataObject, uint tag, long def)
        {
            bool attributePresent;
            long val = GetInt64Value(dataObject, tag, out attributePresent);

            if (!attributePresent)
            {
                val = def;
            }

            return val;
        }

        /// <summary>
        /// Bare form that returns 0 for absent tags.
        /// </summary>
        public static long GetInt64Value(IDataObject dataObject, uint tag)
        {
            return GetInt64Value(dataObject, tag, 0);
        }

        #endregion Int64

        #region Int64 Array

        /// <summary>
        /// Array form of GetInt64.
        /// </summary>
        public static long[] GetInt64ArrayValue(IDataObject dataObject, uint tag, out bool present)
        {
            present = false;
            long[] val = null;


            if (dataObject != null)
            {
                var dataObjectReadAccess = dataObject as IDataObjectReadAccess;
                if (dataObjectReadAccess != null)
                {
                    val = dataObjectReadAccess.GetInt64(tag);
                    if (val != null && val.Length > 0)
                    {
                        present = true;
                    }
                    else
                    {
                        present = dataObject.HasAttribute(tag);
                    }
                }
            }
    
            return val;
        }

        /// <summary>
        /// def is used only when the tag is absent.
        /// </summary>
        public static long[] GetInt64ArrayValue(IDataObject dataObject, uint tag, long[] def)
        {
            bool attributePresent;
            long[] val = GetInt64ArrayValue(dataObject, tag, out attributePresent);

            if (!attributePresent)
            {
                val = def;
            }
      
            return val;
        }

        /// <summary>
        /// Null when the tag is absent.
        /// </summary>
        public static long[] GetInt64ArrayValue(IDataObject dataObject, uint tag)
        {
            return GetInt64ArrayValue(dataObject, tag, (long[]) null);
        }

        #endregion Int64 Array

        #region Single

        /// <summary>
        /// Single-precision scalar read, taking element 0 of GetSingle. A stored NaN still counts
        /// as present.
        /// </summary>
        public static float GetSingleValue(IDataObject dataObject, uint tag, out bool present)
        {
            present = false;
            float val = 0.0f;


            if (dataObject != null)
            {
                var dataObjectReadAccess = dataObject as IDataObjectReadAccess;
                if (dataObjectReadAccess != null)
                {
                    float[] vals = dataObjectReadAccess.GetSingle(tag);

                    if (vals!=null && vals.Length > 0)
                    {
                        present = true;
                        val = vals[0];
                    }
                    else
                    {
                        present = dataObject.HasAttribute(tag);
                    }
                }
            }

            return val;
        }

        /// <summary>
        /// def is used only when present is false; a tag held without a value gives 0.0f.
        /// </summary>
        public static float GetSingleValue(IDataObject dataObject, uint tag, float def)
        {
            bool attributePresent;
            float val = GetSingleValue(dataObject, tag, out attributePresent);

            if (!attributePresent)
            {
                val = def;
            }

            return val;
        }

        /// <summary>
        /// Bare form returning 0.0f for absent tags.
        /// </summary>
        public static float GetSingleValue(IDataObject dataObject, uint tag)
        {
            return GetSingleValue(dataObject, tag, 0.0f);
        }

        #endregion Single

        #region Single Array

        /// <summary>
        /// Array form of GetSingle.
        /// </summary>
        public static float[] GetSingleArrayValue(IDataObject dataObject, uint tag, out bool present)
        {
            present = false;
            float[] val = null;


            if (dataObject != null)
            {
                var dataObjectReadAccess = dataObject as IDataObjectReadAccess;
                if (dataObjectReadAccess != null)
                {
                    val = dataObjectReadAccess.GetSingle(tag);
                    if (val != null && val.Length > 0)
                    {
                        present = true;
                    }
                    else
                    {
                        present = dataObject.HasAttribute(tag);
                    }
                }
            }
    
            return val;
        }

        /// <summary>
        /// def is used only when the tag is absent.
        /// </summary>
        public static float[] GetSingleArrayValue(IDataObject dataObject, uint tag, float[] def)
        {
            bool attributePresent;
            float[] val = GetSingleArrayValue(dataObject, tag, out attributePresent);

            if (!attributePresent)
            {
                val = def;
            }
      
            return val;
        }

        /// <summary>
        /// Null when the tag is absent.
        /// </summary>
        public static float[] GetSingleArrayValue(IDataObject dataObject, uint tag)
        {
            return GetSingleArrayValue(dataObject, tag, (float[]) null);
        }

        #endregion Single Array

        #region Double

        /// <summary>
        /// Double-precision scalar read, taking element 0 of GetDouble.
        /// </summary>
        public static double GetDoubleValue(IDataObject dataObject, uint tag, out bool present)
        {
            present = false;
            double val = 0.0d;


            if (dataObject != null)
            {
                var dataObjectReadAccess = dataObject as IDataObjectReadAccess;
                if (dataObjectReadAccess != null)
                {
                    double[] vals = dataObjectReadAccess.GetDouble(tag);

                    if (vals!=null && vals.Length > 0)
                    {
                        present = true;
                        val = vals[0];
                    }
                    else
                    {
                        present = dataObject.HasAttribute(tag);
                    }
                }
            }

            return val;
        }

        /// <summary>
        /// def is used only when present is false.
        /// </summary>
        public static double GetDoubleValue(IDataObject dataObject, uint tag, double def)
        {
            bool attributePresent;
            double val = GetDoubleValue(dataObject, tag, out attributePresent);

            if (!attributePresent)
            {
                val = def;
            }

            return val;
        }

        /// <summary>
        /// Bare form returning 0.0 for absent tags.
        /// </summary>
        public static double GetDoubleValue(IDataObject dataObject, uint tag)
        {
            return GetDoubleValue(dataObject, tag, 0.0d);
        }

        #endregion Double

        #region Double Array

        /// <summary>
        /// Array form of GetDouble.
        /// </summary>
        public static double[] GetDoubleArrayValue(IDataObject dataObject, uint tag, out bool present)
        {
            present = false;
            double[] val = null;


            if (dataObject != null)
            {
                var dataObjectReadAccess = dataObject as IDataObjectReadAccess;
                if (dataObjectReadAccess != null)
                {
                    val = dataObjectReadAccess.GetDouble(tag);
                    if (val != null && val.Length > 0)
                    {
                        present = true;
                    }
                    else
                    {
                        present = dataObject.HasAttribute(tag);
                    }
                }
            }
    
            return val;
        }

        /// <summary>
        /// def is used only when the tag is absent.
        /// </summary>
        public static double[] GetDoubleArrayValue(IDataObject dataObject, uint tag, double[] def)
        {
            bool attributePresent;
            double[] val = GetDoubleArrayValue(dataObject, tag, out attributePresent);

            if (!attributePresent)
            {
                val = def;
            }
      
            return val;
        }

        /// <summary>
        /// Null when the tag is absent.
        /// </summary>
        public static double[] GetDoubleArrayValue(IDataObject dataObject, uint tag)
        {
            return GetDoubleArrayValue(dataObject, tag, (double[]) null);
        }

        #endregion Double Array

        #region String

        /// <summary>
        /// String scalar read, taking element 0 of GetString. A stored array holding a single empty
        /// or null string has length 1, so it counts as present and returns that element.
        /// </summary>
        public static string GetStringValue(IDataObject dataObject, uint tag, out bool present)
        {
            present = false;
            string val = null;


            if (dataObject != null)
            {
                var dataObjectReadAccess = dataObject as IDataObjectReadAccess;
                if (dataObjectReadAccess != null)
                {
                    string[] vals = dataObjectReadAccess.GetString(tag);

                    if (vals != null && vals.Length > 0)
                    {
                        present = true;
                        val = vals[0];
                    }
                    else
                    {
                        present = dataObject.HasAttribute(tag);
                    }
                }
            }

            return val;
        }

        /// <summary>
        /// A present tag whose value is null still returns null, not def.
        /// </summary>
        public static string GetStringValue(IDataObject dataObject, uint tag, string def)
        {
            bool attributePresent;
            string val = GetStringValue(dataObject, tag, out attributePresent);

            if (!attributePresent)
            {
                val = def;
            }

            return val;
        }

        /// <summary>
        /// Bare form; null both for absent tags and for tags without a value.
        /// </summary>
        public static string GetStringValue(IDataObject dataObject, uint tag)
        {
            return GetStringValue(dataObject, tag, (string) null);
        }

        #endregion String

        #region String Array

        /// <summary>
        /// Array form of GetString; the strings are returned in the stored array as it is.
        /// </summary>
        public static string[] GetStringArrayValue(IDataObject dataObject, uint tag, out bool present)
        {
            present = false;
            string[] val = null;


            if (dataObject != null)
            {
                var dataObjectReadAccess = dataObject as IDataObjectReadAccess;
                if (dataObjectReadAccess != null)
                {
                    val = dataObjectReadAccess.GetString(tag);
                    if (val != null && val.Length > 0)
                    {
                        present = true;
                    }
                    else
                    {
                        present = dataObject.HasAttribute(tag);
                    }
                }
            }
    
            return val;
        }

        /// <summary>
        /// def is used only when the tag is absent.
        /// </summary>
        public static string[] GetStringArrayValue(IDataObject dataObject, uint tag, string[] def)
        {
            bool attributePresent;
            string[] val = GetStringArrayValue(dataObject, tag, out attributePresent);

            if (!attributePresent)
            {
                val = def;
            }
      
            return val;
        }

        /// <summary>
        /// Null when the tag is absent.
        /// </summary>
        public static string[] GetStringArrayValue(IDataObject dataObject, uint tag)
        {
            return GetStringArrayValue(dataObject, tag, (string[]) null);
        }

        #endregion String Array

        #region DataROID

        /// <summary>
        /// Reads through GetDataROID rather than GetString, so values stored under the DataROID
        /// representation are reached here and not by GetStringValue, even though both return
        /// strings.
        /// </summary>
        public static string GetDataROIDValue(IDataObject dataObject, uint tag, out bool present)
        {
            present = false;
            string val = null;


            if (dataObject != null)
            {
                var dataObjectReadAccess = dataObject as IDataObjectReadAccess;
                if (dataObjectReadAccess != null)
                {
                    string[] vals = dataObjectReadAccess.GetDataROID(tag);

                    if (vals != null && vals.Length > 0)
                    {
                        present = true;
                        val = vals[0];
                    }
                    else
                    {
                        present = dataObject.HasAttribute(tag);
                    }
                }
            }

            return val;
        }

        /// <summary>
        /// def is used only when present is false.
        /// </summary>
        public static string GetDataROIDValue(IDataObject dataObject, uint tag, string def)
        {
            bool attributePresent;
            string val = GetDataROIDValue(dataObject, tag, out attributePresent);

            if (!attributePresent)
            {
                val = def;
            }

            return val;
        }

        /// <summary>
        /// Bare form returning null for absent tags.
        /// </summary>
        public static string GetDataROIDValue(IDataObject dataObject, uint tag)
        {
            return GetDataROIDValue(dataObject, tag, (string) null);
        }

        #endregion DataROID

        #region DataROID Array

        /// <summary>
        /// Array form of GetDataROID.
        /// </summary>
        public static string[] GetDataROIDArrayValue(IDataObject dataObject, uint tag, out bool present)
        {
            present = false;
            string[] val = null;


            if (dataObject != null)
            {
                var dataObjectReadAccess = dataObject as IDataObjectReadAccess;
                if (dataObjectReadAccess != null)
                {
                    val = dataObjectReadAccess.GetDataROID(tag);
                    if (val != null && val.Length > 0)
                    {
                        present = true;
                    }
                    else
                    {
                        present = dataObject.HasAttribute(tag);
                    }
                }
            }
    
            return val;
        }

        /// <summary>
        /// def is used only when the tag is absent.
        /// </summary>
        public static string[] GetDataROIDArrayValue(IDataObject dataObject, uint tag, string[] def)
        {
            bool attributePresent;
            string[] val = GetDataROIDArrayValue(dataObject, tag, out attributePresent);

            if (!attributePresent)
            {
                val = def;
            }
      
            return val;
        }

        /// <summary>
        /// Null when the tag is absent.
        /// </summary>
        public static string[] GetDataROIDArrayValue(IDataObject dataObject, uint tag)
        {
            return GetDataROIDArrayValue(dataObject, tag, (string[]) null);
        }

        #endregion DataROID Array

        #region DataObject

        /// <summary>
        /// Returns the first nested data object held under the tag, exactly as GetDataObject yields
        /// it; no copy is made here. FindTagInNestedDataObjects relies on this for single nested
        /// values.
        /// </summary>
        public static IDataObject GetDataObjectValue(IDataObject dataObject, uint tag, out bool present)
        {
            present = false;
            IDataObject val = null;


            if (dataObject != null)
            {
                var dataObjectReadAccess = dataObject as IDataObjectReadAccess;
                if (dataObjectReadAccess != null)
                {
                    IDataObject[] vals = dataObjectReadAccess.GetDataObject(tag);

                    if (vals != null && vals.Length > 0)
                    {
                        present = true;
                        val = vals[0];
                    }
                    else
                    {
                        present = dataObject.HasAttribute(tag);
                    }
                }
            }

            return val;
        }

        /// <summary>
        /// def is used only when present is false; a tag held without a value gives null.
        /// </summary>
        public static IDataObject GetDataObjectValue(IDataObject dataObject, uint tag, IDataObject def)
        {
            bool attributePresent;
            IDataObject val = GetDataObjectValue(dataObject, tag, out attributePresent);

            if (!attributePresent)
            {
                val = def;
            }

            return val;
        }

        /// <summary>
        /// Bare form returning null for absent tags.
        /// </summary>
        public static IDataObject GetDataObjectValue(IDataObject dataObject, uint tag)
        {
            return GetDataObjectValue(dataObject, tag, (IDataObject) null);
        }

        #endregion DataObject

        #region DataObject Array

        /// <summary>
        /// Returns every nested data object under the tag; FindTagInNestedDataObjects uses it to
        /// descend into array-valued tags.
        /// </summary>
        public static IDataObject[] GetDataObjectArrayValue(IDataObject dataObject, uint tag, out bool present)
        {
            present = false;
            IDataObject[] val = null;


            if (dataObject != null)
            {
                var dataObjectReadAccess = dataObject as IDataObjectReadAccess;
                if (dataObjectReadAccess != null)
                {
                    val = dataObjectReadAccess.GetDataObject(tag);
                    if (val != null && val.Length > 0)
                    {
                        present = true;
                    }
                    else
                    {
                        present = dataObject.HasAttribute(tag);
                    }
                }
            }
    
            return val;
        }

        /// <summary>
        /// def is used only when the tag is absent.
        /// </summary>
        public static IDataObject[] GetDataObjectArrayValue(IDataObject dataObject, uint tag, IDataObject[] def)
        {
            bool attributePresent;
            IDataObject[] val = GetDataObjectArrayValue(dataObject, tag, out attributePresent);

            if (!attributePresent)
            {
                val = def;
            }
      
            return val;
        }

        /// <summary>
        /// Null when the tag is absent.
        /// </summary>
        public static IDataObject[] GetDataObjectArrayValue(IDataObject dataObject, uint tag)
        {
            return GetDataObjectArrayValue(dataObject, tag, (IDataObject[]) null);
        }

        #endregion DataObject Array

        #region BulkData

        /// <summary>
        /// Returns the first bulk-data item under the tag. CopyAttributes uses it to decide whether
        /// a bulk tag has content to copy into a cluster.
        /// </summary>
        public static IBulkData GetBulkDataValue(IDataObject dataObject, uint tag, out bool present)
        {
            present = false;
            IBulkData val = null;


            if (dataObject != null)
            {
                var dataObjectReadAccess = dataObject as IDataObjectReadAccess;
                if (dataObjectReadAccess != null)
                {
                    IBulkData[] vals = dataObjectReadAccess.GetBulkData(tag);

                    if (vals != null && vals.Length > 0)
                    {
                        present = true;
                        val = vals[0];
                    }
                    else
                    {
                        present = dataObject.HasAttribute(tag);
                    }
                }
            }

            return val;
        }

        /// <summary>
        /// def is used only when present is false.
        /// </summary>
        public static IBulkData GetBulkDataValue(IDataObject dataObject, uint tag, IBulkData def)
        {
            bool attributePresent;
            IBulkData val = GetBulkDataValue(dataObject, tag, out attributePresent);

            if (!attributePresent)
            {
                val = def;
            }

            return val;
        }

        /// <summary>
        /// Bare form returning null for absent tags.
        /// </summary>
        public static IBulkData GetBulkDataValue(IDataObject dataObject, uint tag)
        {
            return GetBulkDataValue(dataObject, tag, (IBulkData) null);
        }

        #endregion BulkData

        #region --- Other value accessors ---
        /// <summary>
        /// Marks the tag as present without a value, recording both representation codes; the typed
        /// getters then report present with a zero or null result. The representation codes come
        /// before the tag in this signature but after it in the interface call.
        /// </summary>
        public static void SetAttributeNoValue(IDataObjectAttributeModify dataObject, int pmsVR, int dicomVR, uint tag)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }
            dataObject.SetAttributeNoValue(tag, pmsVR, dicomVR);
        }

        /// <summary>
        /// Writes under the ByteArray representation with no DICOM representation. The cast to
        /// IDataObjectWriteAccess comes after the null check, so an object without write access
        /// throws InvalidCastException.
        /// </summary>
        public static void SetByteArrayValue(IDataObject dataObject, uint tag, byte[] attrValue)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetByte(tag, (int)PmsRepresentation.ByteArray, (int)DicomRepresentation.NotUsed, attrValue);
        }

        /// <summary>
        /// Like the overload above, but records the caller's DICOM representation code.
        /// </summary>
        public static void SetByteArrayValue(IDataObject dataObject, uint tag, byte[] attrValue, int dicomVr)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetByte(tag, (int)PmsRepresentation.ByteArray, dicomVr, attrValue);
        }

        /// <summary>
        /// Scalar setters store a one-element array under the scalar representation, which is the
        /// layout the scalar getters read element 0 from.
        /// </summary>
        public static void SetInt16Value(IDataObject dataObject, uint tag, short attrValue)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetInt16(tag, (int)PmsRepresentation.Int16, (int)DicomRepresentation.NotUsed, new short[] { attrValue });
        }

        /// <summary>
        /// Scalar Int16 write with an explicit DICOM representation code.
        /// </summary>
        public static void SetInt16Value(IDataObject dataObject, uint tag, short attrValue, int dicomVr)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetInt16(tag, (int)PmsRepresentation.Int16, dicomVr, new short[] { attrValue });
        }

        /// <summary>
        /// Array setters pass the caller's array (including null) and the array representation
        /// straight to write access; no copy is made here.
        /// </summary>
        public static void SetInt16ArrayValue(IDataObject dataObject, uint tag, short[] attrValue)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetInt16(tag, (int)PmsRepresentation.Int16Array, (int)DicomRepresentation.NotUsed, attrValue);
        }

        /// <summary>
        /// Int16 array write with an explicit DICOM representation code.
        /// </summary>
        public static void SetInt16ArrayValue(IDataObject dataObject, uint tag, short[] attrValue, int dicomVr)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetInt16(tag, (int)PmsRepresentation.Int16Array, dicomVr, attrValue);
        }

        /// <summary>
        /// UInt16 scalar write as a one-element array with no DICOM representation.
        /// </summary>
        public static void SetUInt16Value(IDataObject dataObject, uint tag, ushort attrValue)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetUInt16(tag, (int)PmsRepresentation.UInt16, (int)DicomRepresentation.NotUsed, new ushort[] { attrValue });
        }

        /// <summary>
        /// UInt16 scalar write with an explicit DICOM representation code.
        /// </summary>
        public static void SetUInt16Value(IDataObject dataObject, uint tag, ushort attrValue, int dicomVr)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetUInt16(tag, (int)PmsRepresentation.UInt16, dicomVr, new ushort[] { attrValue });
        }

        /// <summary>
        /// UInt16 array write; null is passed through unchanged.
        /// </summary>
        public static void SetUInt16ArrayValue(IDataObject dataObject, uint tag, ushort[] attrValue)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetUInt16(tag, (int)PmsRepresentation.UInt16Array, (int)DicomRepresentation.NotUsed, attrValue);
        }

        /// <summary>
        /// UInt16 array write with an explicit DICOM representation code.
        /// </summary>
        public static void SetUInt16ArrayValue(IDataObject dataObject, uint tag, ushort[] attrValue, int dicomVr)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetUInt16(tag, (int)PmsRepresentation.UInt16Array, dicomVr, attrValue);
        }

        /// <summary>
        /// Int32 scalar write as a one-element array with no DICOM representation.
        /// </summary>
        public static void SetInt32Value(IDataObject dataObject, uint tag, int attrValue)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetInt32(tag, (int)PmsRepresentation.Int32, (int)DicomRepresentation.NotUsed, new Int32[] { attrValue });
        }

        /// <summary>
        /// Int32 scalar write with an explicit DICOM representation code.
        /// </summary>
        public static void SetInt32Value(IDataObject dataObject, uint tag, int attrValue, int dicomVr)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetInt32(tag, (int)PmsRepresentation.Int32, dicomVr, new Int32[] { attrValue });
        }

        /// <summary>
        /// Int32 array write; the caller's array is handed over as it is.
        /// </summary>
        public static void SetInt32ArrayValue(IDataObject dataObject, uint tag, int[] attrValue)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetInt32(tag, (int)PmsRepresentation.Int32Array, (int)DicomRepresentation.NotUsed, attrValue);
        }

        /// <summary>
        /// Int32 array write with an explicit DICOM representation code.
        /// </summary>
        public static void SetInt32ArrayValue(IDataObject dataObject, uint tag, int[] attrValue, int dicomVr)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetInt32(tag, (int)PmsRepresentation.Int32Array, dicomVr, attrValue);
        }

        /// <summary>
        /// UInt32 scalar write as a one-element array with no DICOM representation.
        /// </summary>
        public static void SetUInt32Value(IDataObject dataObject, uint tag, uint attrValue)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetUInt32(tag, (int)PmsRepresentation.UInt32, (int)DicomRepresentation.NotUsed, new UInt32[] { attrValue });
        }

        /// <summary>
        /// UInt32 scalar write with an explicit DICOM representation code.
        /// </summary>
        public static void SetUInt32Value(IDataObject dataObject, uint tag, uint attrValue, int dicomVr)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetUInt32(tag, (int)PmsRepresentation.UInt32, dicomVr, new UInt32[] { attrValue });
        }

        /// <summary>
        /// UInt32 array write; null is passed through.
        /// </summary>
        public static void SetUInt32ArrayValue(IDataObject dataObject, uint tag, uint[] attrValue)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetUInt32(tag, (int)PmsRepresentation.UInt32Array, (int)DicomRepresentation.NotUsed, attrValue);
        }

        /// <summary>
        /// UInt32 array write with an explicit DICOM representation code.
        /// </summary>
        public static void SetUInt32ArrayValue(IDataObject dataObject, uint tag, uint[] attrValue, int dicomVr)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetUInt32(tag, (int)PmsRepresentation.UInt32Array, dicomVr, attrValue);
        }

        /// <summary>
        /// Single scalar write as a one-element array with no DICOM representation.
        /// </summary>
        public static void SetSingleValue(IDataObject dataObject, uint tag, float attrValue)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetSingle(tag, (int)PmsRepresentation.Single, (int)DicomRepresentation.NotUsed, new float[] { attrValue });
        }

        /// <summary>
        /// Single scalar write with an explicit DICOM representation code.
        /// </summary>
        public static void SetSingleValue(IDataObject dataObject, uint tag, float attrValue, int dicomVr)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetSingle(tag, (int)PmsRepresentation.Single, dicomVr, new float[] { attrValue });
        }

        /// <summary>
        /// Int64 scalar write as a one-element array with no DICOM representation.
        /// </summary>
        public static void SetInt64Value(IDataObject dataObject, uint tag, long attrValue)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetInt64(tag, (int)PmsRepresentation.Int64, (int)DicomRepresentation.NotUsed, new long[]{attrValue});
        }

        /// <summary>
        /// Int64 scalar write with an explicit DICOM representation code.
        /// </summary>
        public static void SetInt64Value(IDataObject dataObject, uint tag, long attrValue, int dicomVr)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetInt64(tag, (int)PmsRepresentation.Int64, dicomVr, new long[] { attrValue });
        }

        /// <summary>
        /// Int64 array write; the caller's array is handed over as it is.
        /// </summary>
        public static void SetInt64ArrayValue(IDataObject dataObject, uint tag, long[] attrValue)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetInt64(tag, (int)PmsRepresentation.Int64Array, (int)DicomRepresentation.NotUsed, attrValue);
        }

        /// <summary>
        /// Int64 array write with an explicit DICOM representation code.
        /// </summary>
        public static void SetInt64ArrayValue(IDataObject dataObject, uint tag, long[] attrValue, int dicomVr)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetInt64(tag, (int)PmsRepresentation.Int64Array, dicomVr, attrValue);
        }

        /// <summary>
        /// Single array write under SingleArray with no DICOM representation.
        /// </summary>
        public static void SetSingleArrayValue(IDataObject dataObject, uint tag, float[] attrValue)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetSingle(tag, (int)PmsRepresentation.SingleArray, (int)DicomRepresentation.NotUsed, attrValue);
        }

        /// <summary>
        /// Single array write with an explicit DICOM representation code.
        /// </summary>
        public static void SetSingleArrayValue(IDataObject dataObject, uint tag, float[] attrValue, int dicomVr)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetSingle(tag, (int)PmsRepresentation.SingleArray, dicomVr, attrValue);
        }

        /// <summary>
        /// Double scalar write as a one-element array with no DICOM representation.
        /// </summary>
        public static void SetDoubleValue(IDataObject dataObject, uint tag, double attrValue)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetDouble(tag, (int)PmsRepresentation.Double, (int)DicomRepresentation.NotUsed, new double[] { attrValue });
        }

        /// <summary>
        /// Double scalar write with an explicit DICOM representation code.
        /// </summary>
        public static void SetDoubleValue(IDataObject dataObject, uint tag, double attrValue, int dicomVr)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetDouble(tag, (int)PmsRepresentation.Double, dicomVr, new double[] { attrValue });
        }

        /// <summary>
        /// Double array write; null is passed through.
        /// </summary>
        public static void SetDoubleArrayValue(IDataObject dataObject, uint tag, double[] attrValue)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetDouble(tag, (int)PmsRepresentation.DoubleArray, (int)DicomRepresentation.NotUsed, attrValue);
        }

        /// <summary>
        /// Double array write with an explicit DICOM representation code.
        /// </summary>
        public static void SetDoubleArrayValue(IDataObject dataObject, uint tag, double[] attrValue, int dicomVr)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetDouble(tag, (int)PmsRepresentation.DoubleArray, dicomVr, attrValue);
        }

        /// <summary>
        /// A null string is not written as a one-element array. It becomes a valueless attribute if
        /// the object implements IDataObjectAttributeModify; otherwise nothing is written and any
        /// earlier value under the tag stays in place.
        /// </summary>
        public static void SetStringValue(IDataObject dataObject, uint tag, string attrValue)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            if(attrValue != null)
            {
                ((IDataObjectWriteAccess)dataObject).SetString(tag, (int)PmsRepresentation.String, (int)DicomRepresentation.NotUsed, new string[] { attrValue });
            }
            else
            {
                var dataObjectAttributeModify = dataObject as IDataObjectAttributeModify;
                if (dataObjectAttributeModify != null)
                {
                    SetAttributeNoValue(dataObjectAttributeModify, (int)PmsRepresentation.String, (int)DicomRepresentation.NotUsed, tag);
                }
            }
        }

        /// <summary>
        /// Same null handling as above, with the caller's DICOM representation code recorded in
        /// both branches.
        /// </summary>
        public static void SetStringValue(IDataObject dataObject, uint tag, string attrValue, int dicomVr)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            if (attrValue != null)
            {
                ((IDataObjectWriteAccess)dataObject).SetString(tag, (int)PmsRepresentation.String, dicomVr, new string[] { attrValue });
            }
            else
            {
                var dataObjectAttributeModify = dataObject as IDataObjectAttributeModify;
                if (dataObjectAttributeModify != null)
                {
                    SetAttributeNoValue(dataObjectAttributeModify, (int)PmsRepresentation.String, dicomVr, tag);
                }
            }
        }

        /// <summary>
        /// Unlike SetStringValue, a null array is passed straight to SetString rather than turned
        /// into a valueless attribute.
        /// </summary>
        public static void SetStringArrayValue(IDataObject dataObject, uint tag, string[] attrValue)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetString(tag, (int)PmsRepresentation.StringArray, (int)DicomRepresentation.NotUsed, attrValue);
        }

        /// <summary>
        /// String array write with an explicit DICOM representation code.
        /// </summary>
        public static void SetStringArrayValue(IDataObject dataObject, uint tag, string[] attrValue, int dicomVr)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetString(tag, (int)PmsRepresentation.StringArray, dicomVr, attrValue);
        }

        /// <summary>
        /// Writes a single ROID under the DataROID representation. A null ROID becomes a valueless
        /// attribute only on objects that support attribute modification; on other objects nothing
        /// happens.
        /// </summary>
        public static void SetDataROIDValue(IDataObject dataObject, uint tag, string attrValue)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            if (attrValue != null)
            {
                ((IDataObjectWriteAccess)dataObject).SetDataROID(tag, (int)PmsRepresentation.DataROID, (int)DicomRepresentation.NotUsed, new string[] { attrValue });
            }
            else
            {
                var dataObjectAttributeModify = dataObject as IDataObjectAttributeModify;
                if (dataObjectAttributeModify != null)
                {
                    SetAttributeNoValue(dataObjectAttributeModify, (int)PmsRepresentation.DataROID, (int)DicomRepresentation.NotUsed, tag);
                }
            }
        }

        /// <summary>
        /// Same as above, recording the caller's DICOM representation code.
        /// </summary>
        public static void SetDataROIDValue(IDataObject dataObject, uint tag, string attrValue, int dicomVr)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            if (attrValue != null)
            {
                ((IDataObjectWriteAccess)dataObject).SetDataROID(tag, (int)PmsRepresentation.DataROID, dicomVr, new string[] { attrValue });
            }
            else
            {
                var dataObjectAttributeModify = dataObject as IDataObjectAttributeModify;
                if (dataObjectAttributeModify != null)
                {
                    SetAttributeNoValue(dataObjectAttributeModify, (int)PmsRepresentation.DataROID, dicomVr, tag);
                }
            }
        }

        /// <summary>
        /// ROID array write; null is passed to SetDataROID unchanged.
        /// </summary>
        public static void SetDataROIDArrayValue(IDataObject dataObject, uint tag, string[] attrValue)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetDataROID(tag, (int)PmsRepresentation.DataROIDArray, (int)DicomRepresentation.NotUsed, attrValue);
        }

        /// <summary>
        /// ROID array write with an explicit DICOM representation code.
        /// </summary>
        public static void SetDataROIDArrayValue(IDataObject dataObject, uint tag, string[] attrValue, int dicomVr)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetDataROID(tag, (int)PmsRepresentation.DataROIDArray, dicomVr, attrValue);
        }

        /// <summary>
        /// Stores the given object itself as a one-element nested array; no copy is made here. A
        /// null object becomes a valueless attribute when the target supports attribute
        /// modification.
        /// </summary>
        public static void SetDataObjectValue(IDataObject dataObject, uint tag, IDataObject attrValue)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            if (attrValue != null)
            {
                ((IDataObjectWriteAccess)dataObject).SetDataObject(tag, (int)PmsRepresentation.DataObject, (int)DicomRepresentation.NotUsed, new IDataObject[] { attrValue });
            }
            else
            {
                var dataObjectAttributeModify = dataObject as IDataObjectAttributeModify;
                if (dataObjectAttributeModify != null)
                {
                    SetAttributeNoValue(dataObjectAttributeModify, (int)PmsRepresentation.DataObject, (int)DicomRepresentation.NotUsed, tag);
                }
            }
        }

        /// <summary>
        /// Same as above, recording the caller's DICOM representation code.
        /// </summary>
        public static void SetDataObjectValue(IDataObject dataObject, uint tag, IDataObject attrValue, int dicomVr)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            if (attrValue != null)
            {
                ((IDataObjectWriteAccess)dataObject).SetDataObject(tag, (int)PmsRepresentation.DataObject, dicomVr, new IDataObject[] { attrValue });
            }
            else
            {
                var dataObjectAttributeModify = dataObject as IDataObjectAttributeModify;
                if (dataObjectAttributeModify != null)
                {
                    SetAttributeNoValue(dataObjectAttributeModify, (int)PmsRepresentation.DataObject, dicomVr, tag);
                }
            }
        }

        /// <summary>
        /// Writes a nested object array under DataObjectArray with no DICOM representation. There
        /// is no overload taking a DICOM code.
        /// </summary>
        public static void SetDataObjectArrayValue(IDataObject dataObject, uint tag, IDataObject[] attrValue)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            ((IDataObjectWriteAccess)dataObject).SetDataObject(tag, (int)PmsRepresentation.DataObjectArray, (int)DicomRepresentation.NotUsed, attrValue);
        }

        /// <summary>
        /// Takes write access directly, so no cast is needed for a non-null value. A null value
        /// becomes a valueless attribute only if the same object also supports attribute
        /// modification.
        /// </summary>
        public static void SetBulkData(IDataObjectWriteAccess dataObject, uint tag, IBulkData attrValue)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            if (attrValue != null)
            {
                dataObject.SetBulkData(tag, (int)PmsRepresentation.BulkData, (int)DicomRepresentation.NotUsed, new IBulkData[] { attrValue });
            }
            else
            {
                var dataObjectAttributeModify = dataObject as IDataObjectAttributeModify;
                if (dataObjectAttributeModify != null)
                {
                    SetAttributeNoValue(dataObjectAttributeModify, (int)PmsRepresentation.BulkData, (int)DicomRepresentation.NotUsed, tag);
                }
            }
        }

        /// <summary>
        /// Same as above, recording the caller's DICOM representation code.
        /// </summary>
        public static void SetBulkData(IDataObjectWriteAccess dataObject, uint tag, IBulkData attrValue, int dicomVr)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            if (attrValue != null)
            {
                dataObject.SetBulkData(tag, (int)PmsRepresentation.BulkData, dicomVr, new IBulkData[] { attrValue });
            }
            else
            {
                var dataObjectAttributeModify = dataObject as IDataObjectAttributeModify;
                if (dataObjectAttributeModify != null)
                {
                    SetAttributeNoValue(dataObjectAttributeModify, (int)PmsRepresentation.BulkData, dicomVr, tag);
                }
            }
        }

        /// <summary>
        /// Takes a plain IDataObject and a required DICOM code. CopyAttributes uses it to store
        /// bulk data freshly copied into a cluster.
        /// </summary>
        public static void SetBulkDataValue(IDataObject dataObject, uint tag, IBulkData attrValue, int dicomVr)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nullDataObject);
            }

            if (attrValue != null)
            {
                ((IDataObjectWriteAccess)dataObject).SetBulkData(tag, (int)PmsRepresentation.BulkData, dicomVr, new IBulkData[] { attrValue });
            }
            else
            {
                var dataObjectAttributeModify = dataObject as IDataObjectAttributeModify;
                if (dataObjectAttributeModify != null)
                {
                    SetAttributeNoValue(dataObjectAttributeModify, (int)PmsRepresentation.BulkData, dicomVr, tag);
                }
            }
        }

        #endregion --- Other value accessors ---

        #region --- Other utility methods ---

        /// <summary>
        /// Returns the object itself when it holds the tag and null when it does not; a null input
        /// returns null.
        /// </summary>
        public static IDataObject FindTag(IDataObject dataObject, uint tag)
        {
            if (dataObject == null || dataObject.HasAttribute(tag))
            {
                return dataObject;
            }

            return null;
        }

        /* Finds Data Object containing requested tag in the object. */
        public static IDataObject FindTag(IDataObject dataObject, uint tag, bool up)
        {
            // up chooses the walk through parent objects; otherwise only the given object is
            // checked.
            if (up)
            {
                return FindTagInHierarchy(dataObject, tag);
            }
            return FindTag(dataObject, tag);
        }

        /// <summary>
        /// Follows Parent links from the given object until one holds the tag, and returns null
        /// when a Parent link is null. The walk also stops at the first object that does not
        /// implement IHierarchicalDataObject, and returns that object whether or not it holds the
        /// tag. For example, a child without the tag whose hierarchical parent holds it returns the
        /// parent.
        /// </summary>
        public static IDataObject FindTagInHierarchy(IDataObject dataObject, uint tag)
        {
            while (dataObject != null && !dataObject.HasAttribute(tag) && dataObject is IHierarchicalDataObject)
            {
                dataObject = ((IHierarchicalDataObject)dataObject).Parent;
            }

            return dataObject;
        }

        /// <summary>
        /// Depth-first search that appends to collection every data object under dataObject, at any
        /// depth, that directly holds tag; the caller supplies the list. Tags are visited in
        /// AttributeTags order, and nested values are searched at the point their tag is met. With
        /// findFirstOnly, the stop test counts items already in collection, so a caller passing a
        /// non-empty list stops after the first tag visited.
        /// </summary>
        public static void FindTagInNestedDataObjects(IDataObject dataObject, uint tag, IList collection, bool findFirstOnly)
        {
            if (dataObject == null)
            {
                return;
            }

            // A null tag list, like a null object, ends the search at this level without adding
            // anything.
            uint[] tags = dataObject.AttributeTags;

            if (tags == null)
            {
                return;
            }

            int tagsLength = tags.Length;

            for (int i = 0; i < tagsLength; i++)
            {
                uint thisTag = tags[i];

                if (tag == thisTag)
                {
                    collection.Add(dataObject);
                }

                // This check runs after the current tag's own comparison but before its nested
                // values are searched. After a nested match, the return therefore happens at the
                // next tag of this level or in the parent's element loop.
                if (findFirstOnly && collection.Count > 0)
                {
                    return;
                }

                int pmsVr;
                int dicomVr;

                // The stored representation decides whether this tag holds nested objects; no
                // other representation is descended into.
                GetStoredVRInformation(dataObject, thisTag, out pmsVr, out dicomVr);

                switch (pmsVr)
                {
                    case (int)PmsRepresentation.DataObject:
                    {
                        // Only the first nested object of a DataObject attribute is searched,
                        // because GetDataObjectValue returns element 0.
                        IDataObject tempDataObject = GetDataObjectValue((IDataObjectReadAccess)dataObject, thisTag);
                        FindTagInNestedDataObjects(tempDataObject, tag, collection, findFirstOnly);
                        break;
                    }
                    case (int)PmsRepresentation.DataObjectArray:
                    {
                        IDataObject[] tempDataObjectArray = GetDataObjectArrayValue((IDataObjectReadAccess)dataObject, thisTag);

                        if (tempDataObjectArray != null)
                        {
                            int arrayLength = tempDataObjectArray.Length;
                            for (int j = 0; j < arrayLength; j++)
                            {
                                IDataObject tempDataObject = tempDataObjectArray[j];
                                FindTagInNestedDataObjects(tempDataObject, tag, collection, findFirstOnly);
                                // This break leaves only the element loop; the search then returns
                                // at the next stop check.
                                if (findFirstOnly && collection.Count > 0)
                                {
                                    break;
                                }
                            }
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A null broker falls back to the broker named DEFAULT. The broker builds the instance
        /// from an interface name string and the result is cast, so an object of another type
        /// raises InvalidCastException.
        /// </summary>
        public static IDataObject CreateDataObject(IBroker contextBroker)
        {
            if (contextBroker == null)
            {
                contextBroker = BrokerUtilities.GetBroker("DEFAULT");
            }

            IDataObject dataObject = (IDataObject)contextBroker.CreateInstance("IDataObject");
   
            return dataObject;
        }


        /// <summary>
        /// A null context name leaves broker null, so the overload above picks DEFAULT; other names
        /// are resolved through BrokerUtilities.
        /// </summary>
        public static IDataObject CreateDataObject(string brokerContext)
        {
            IBroker broker = null;

            if (brokerContext != null)
            {
                broker = BrokerUtilities.GetBroker(brokerContext);
            }

            return CreateDataObject(broker);
        }

        /* Creates data object*/
        public static IDataObject CreateDataObject(string objectType, IDataDictionary dataDictionary, string brokerContext)
        {
            // Unlike the overloads above, brokerContext goes to GetBroker even when it is null.
            // The DEFAULT fallback in the overload below applies only to the broker GetBroker
            // returns.
            IBroker broker = BrokerUtilities.GetBroker(brokerContext);
            return CreateDataObject(objectType, dataDictionary,broker);
        }

        /* Creates data object*/
        public static IDataObject CreateDataObject(string objectType, IDataDictionary dataDictionary, IBroker context)
        {
            // Creates and initialises an object for the given type: nested types get a plain data
            // object and all other types a persistent one, both from the same broker.
            if (context == null)
            {
                context = BrokerUtilities.GetBroker("DEFAULT");
            }

            // An empty type string is treated like null, both for the nested-type check and for
            // Init.
            if (objectType != null && objectType.Length == 0)
            {
                objectType = null;
            }

            bool isNestedObjectType = Dictionary.Dictionary.IsNestedObjectType(objectType, dataDictionary);
            IDataObject dataObject;

            if (isNestedObjectType)
            {
                dataObject = CreateDataObject(context);
            }
            else
            {
                dataObject = CreatePersistentDataObject(context);
            }

            // Only IPkgDataObject instances receive the dictionary. Other objects are initialised
            // with the type alone, and dataDictionary then affects only the nested-type decision.
            if (dataObject is IPkgDataObject)
            {
                ((IPkgDataObject)dataObject).Init(objectType, dataDictionary);
            }
            else
            {
                dataObject.Init(objectType);
            }

            return dataObject;
        }

        /* Creates a hierarchical data object*/
        public static IHierarchicalDataObject CreateHierarchicalDataObject(IBroker contextBroker)
        {
            // Same DEFAULT fallback as CreateDataObject, but the instance is requested and cast as
            // a hierarchical data object.
            if (contextBroker == null)
            {
                contextBroker = BrokerUtilities.GetBroker("DEFAULT");
            }

            IHierarchicalDataObject dataObject = (IHierarchicalDataObject)contextBroker.CreateInstance("IHierarchicalDataObject");

            return dataObject;
        }

        /* Creates a hierarchical data object */
        public static IHierarchicalDataObject CreateHierarchicalDataObject(string brokerContext)
        {
            // A null context name leads to the DEFAULT broker through the overload above.
            IBroker broker = null;

            if (brokerContext != null)
            {
                broker = BrokerUtilities.GetBroker(brokerContext);
            }

            return CreateHierarchicalDataObject(broker);
        }

        /* Creates a persistent data object */
        public static IPersistentDataObject CreatePersistentDataObject(IBroker contextBroker)
        {
            // Same DEFAULT fallback, but the instance is requested and cast as a persistent data
            // object; the broker route uses this for persistent sources.
            if (contextBroker == null)
            {
                contextBroker = BrokerUtilities.GetBroker("DEFAULT");
            }

            IPersistentDataObject dataObject = (IPersistentDataObject)contextBroker.CreateInstance("IPersistentDataObject");

            return dataObject;
        }

        /* Creates a persistent data object */
        public static IPersistentDataObject CreatePersistentDataObject(string brokerContext)
        {
            // A null context name leads to the DEFAULT broker through the overload above.
            IBroker broker = null;

            if (brokerContext != null)
            {
                broker = BrokerUtilities.GetBroker(brokerContext);
            }

            return CreatePersistentDataObject(broker);
        }

        /*  Copies the data object and returns the copied data object */
        public static IDataObject CopyDataObject(IDataObject dataObject, IDataDictionary dataDict, string brokerContext)
        {
            // Broker-route copy. InitDataObjectCopy makes an object of the same kind with
            // dictionary and ROID set; Init gives it the source type; the private CopyAttributes
            // then sends each value through SetAttribute without a factory. Nested objects come
            // back here through CopyDataObjectViaFactory with a null factory and a null context,
            // so nested levels use the DEFAULT broker whatever brokerContext was.
            // DeduceTypeFromTag runs on nested copies only when dataDict itself is non-null.
            if (dataObject == null)
            {
                return null;
            }

            IDataObject copy = InitDataObjectCopy(dataObject, dataDict, brokerContext);
            if (copy == null)
            {
                return null;
            }

            // Init receives dataObject.Type as it is, so a null type goes through. The read-access
            // route substitutes the foreign constant through GetObjectType instead.
            copy.Init(dataObject.Type);

            CopyAttributes(dataObject, copy, null, dataDict);

            return copy;
        }
        /*  Copies the data object and returns the copied data object */
        public static IDataObject CopyDataObjectViaReadAccess(IDataObject dataObject, IDataDictionary dataDict, string brokerContext)
        {
            // Read-access copy: builds the same kind of object through the broker, sets dictionary
            // and ROID, runs Init with GetObjectType, then copies each tag by its stored
            // representation. Nested data objects are cloned recursively through this same method,
            // and brokerContext is kept at every level.
            if (dataObject == null)
            {
                return null;
            }
            IDataObject copy = CreateDataObject(dataObject, brokerContext);
            if (copy == null)
            {
                return null;
            }
            // The dictionary chosen here is set on the copy and passed down to the nested copies.
            // Because GetDataDictionary prefers an explicit dictionary, the whole tree shares this
            // top-level choice whenever it is non-null.
            IDataDictionary dict = GetDataDictionary(dataObject, dataDict);
            if (copy is ISetDictionary)
            {
                ((ISetDictionary)copy).Dictionary = dict;
            }
            CopyROID(dataObject, copy);
            copy.Init(GetObjectType(dataObject));

            // Any exception from the attribute copy is wrapped in FailException with the original
            // as inner exception. Nested levels wrap again, so each level of nesting adds one
            // FailException layer around the root cause.
            try
            {
                CopyAttributesViaReadAccess(dataObject, copy, dict, brokerContext);
            }
            catch (System.Exception ex)
            {
                throw new FailException("copyDataObjectViaReadAccess Failed", ex);
            }

            return copy;
        }


        /* Creates a unident data object copy of requested data object */
        public static IDataObject CopyDataObjectViaFactory(IDataObject dataObject, IDataDictionary dataDict, IDataObjectFactory dataObjectFactory)
        {
            // Value-route copy through a factory. The factory creates an object of the source type
            // (foreign if the source has none), the dictionary is attached, every value goes
            // through SetAttribute, and the ROID is set last. A null factory switches to the
            // broker route in CopyDataObject. If the factory throws or returns null, the result is
            // null. Init is not called on this route; the type comes from the factory call.
            if (dataObject == null)
            {
                return null;
            }

            if (dataObjectFactory == null)
            {
                return CopyDataObject(dataObject, dataDict, null);
            }

            IDataObject copy = CreateDataObjectViaFactory(dataObject, dataObjectFactory);

            if (copy == null)
            {
                return null;
            }

            // dict is the dictionary the copy received and is also passed to SetAttribute. Nested
            // copies therefore get DeduceTypeFromTag unless the lookup threw or PIIMDictionary is
            // itself null.
            IDataDictionary dict = SetDataDictionary(dataObject, copy, dataDict);

            CopyAttributes(dataObject, copy, dataObjectFactory, dict);

            CopyROID(dataObject, copy);

            return copy;
        }


        /// <summary>
        /// Keeps the source type and passes no cluster, so bulk data is copied by CopyAttribute
        /// rather than placed in a cluster.
        /// </summary>
        public static IDataObject CopyDataObject(
            IDataObject dataObject,
            IDataObjectFactory dataObjectFactory,
            ISet<uint> includeList,
            ISet<uint> excludeList
        )
        {
            return CopyDataObject(
                dataObject,
                GetObjectType(dataObject),
                dataObjectFactory,
                includeList,
                excludeList
            );
        }

        public static IDataObject CopyDataObject(
            IDataObject dataObject,
            string newType,
            IDataObjectFactory dataObjectFactory,
            ISet<uint> includeList,
            ISet<uint> excludeList
        )
        {
            // A local zero budget fills the ref parameter; without a cluster it is never read.
            long available = 0;

            return CopyDataObject(
                dataObject,
                newType,
                dataObjectFactory,
                null,
                ref available,
                includeList,
                excludeList
            );
        }

        /// <summary>
        /// Keeps the source type. The caller's budget variable is updated in place as bulk data is
        /// placed in the cluster, including data from nested objects.
        /// </summary>
        public static IDataObject CopyDataObject(
            IDataObject dataObject,
            IDataObjectFactory dataObjectFactory,
            IBulkDataCluster cluster,
            ref long available,
            ISet<uint> includeList,
            ISet<uint> excludeList
        )
        {
            return CopyDataObject(
                dataObject,
                GetObjectType(dataObject),
                dataObjectFactory,
                cluster,
                ref available,
                includeList,
                excludeList
            );
        }

        public static IDataObject CopyDataObject(
            IDataObject dataObject,
            string newType,
            IDataObjectFactory dataObjectFactory,
            IBulkDataCluster cluster,
            ref long available,
            ISet<uint> includeList,
            ISet<uint> excludeList
        )
        {
            // Factory-route copy with tag filtering. A null source gives null, a null factory or
            // type throws ArgumentNullException, and a null object from the factory gives null.
            // The public CopyAttributes applies the same include and exclude sets at every nesting
            // level and shares the available budget. Neither ROID nor dictionary is set on this
            // route.
            if (dataObject == null)
            {
                return null;
            }

            if (dataObjectFactory == null)
            {
                throw new ArgumentNullException("dataObjectFactory");
            }

            if (newType == null)
            {
                throw new ArgumentNullException("newType");
            }

            IDataObject copy = dataObjectFactory.CreateDataObject(newType);

            if (copy == null)
            {
                return null;
            }

            CopyAttributes(
                             dataObject,
                             copy,
                             dataObjectFactory,
                             cluster,
                             ref available,
                             includeList,
                             excludeList
                             );

            return copy;
        }





        /* Copies tags from readAccess to writeAccess*/
        public static void CopyAttribute(
            IDataObject fromDataObject,
            uint tag,
            int pmsVR,
            int dicomVR,
            IDataObject toDataObject,
            IDataObjectAttributeModify modify
        )
        {
            // Copies one tag according to its representation. Typed values are read as arrays,
            // copied with CloneArray and written with the same representation codes, so each
            // scalar representation shares a branch with its array form. The source must implement
            // IDataObjectReadAccess and the target IDataObjectWriteAccess, or the casts throw.
            // DataObject and DataObjectArray have no branch here and, if passed, end up in the
            // default branch.
            IDataObjectReadAccess rd = (IDataObjectReadAccess)fromDataObject;
            IDataObjectWriteAccess wr = (IDataObjectWriteAccess)toDataObject;

            switch (pmsVR)
            {
                case (short)PmsRepresentation.Int16:
                case (short)PmsRepresentation.Int16Array:
                    {
                        // The target receives a fresh copy of the array read from the source, and
                        // a null array stays null. Elements are copied shallowly, so string
                        // elements share their instances.
                        wr.SetInt16(tag, pmsVR, dicomVR, CloneArray<short>(rd.GetInt16(tag)));
                        break;
                    }
                case (short)PmsRepresentation.UInt16:
                case (short)PmsRepresentation.UInt16Array:
                    {
                        wr.SetUInt16(tag, pmsVR, dicomVR, CloneArray<ushort>(rd.GetUInt16(tag)));
                        break;
                    }
                case (short)PmsRepresentation.Int32:
                case (short)PmsRepresentation.Int32Array:
                    {
                        wr.SetInt32(tag, pmsVR, dicomVR, CloneArray<int>(rd.GetInt32(tag)));
                        break;
                    }
                case (short)PmsRepresentation.UInt32:
                case (short)PmsRepresentation.UInt32Array:
                    {
                        wr.SetUInt32(tag, pmsVR, dicomVR, CloneArray<uint>(rd.GetUInt32(tag)));
                        break;
                    }
                case (short)PmsRepresentation.Int64:
                case (short)PmsRepresentation.Int64Array:
                    {
                        wr.SetInt64(tag, pmsVR, dicomVR, CloneArray<long>(rd.GetInt64(tag)));
                        break;
                    }
                case (short)PmsRepresentation.Single:
                case (short)PmsRepresentation.SingleArray:
                    {
                        wr.SetSingle(tag, pmsVR, dicomVR, CloneArray<float>(rd.GetSingle(tag)));
                        break;
                    }
                case (short)PmsRepresentation.Double:
                case (short)PmsRepresentation.DoubleArray:
                    {
                        wr.SetDouble(tag, pmsVR, dicomVR, CloneArray<double>(rd.GetDouble(tag)));
                        break;
                    }
                case (short)PmsRepresentation.String:
                case (short)PmsRepresentation.StringArray:
                    {
                        wr.SetString(tag, pmsVR, dicomVR, CloneArray<string>(rd.GetString(tag)));
                        break;
                    }
                case (short)PmsRepresentation.DataROID:
                case (short)PmsRepresentation.DataROIDArray:
                    {
                        wr.SetDataROID(tag, pmsVR, dicomVR, CloneArray<string>(rd.GetDataROID(tag)));
                        break;
                    }
                case (short)PmsRepresentation.ByteArray:
                case (short)PmsRepresentation.ByteArrayForBinary:
                    {
                        wr.SetByte(tag, pmsVR, dicomVR, CloneArray<byte>(rd.GetByte(tag)));
                        break;
                    }
                case (short)PmsRepresentation.BulkData:
                    {
                        // With dictionary access, the representation codes are read again from the
                        // source's dictionary, and the source's bulk-data objects are written to
                        // the target as GetBulkData returned them, without CloneArray. Without
                        // dictionary access, MoveDataAttribute transfers the value object under
                        // the same tag.
                        if (fromDataObject is IDataObjectDictionaryAccess)
                        {
                            pmsVR = ((IDataObjectDictionaryAccess)fromDataObject).GetPMSRepresentation(tag);
                            dicomVR = ((IDataObjectDictionaryAccess)fromDataObject).GetDICOMRepresentation(tag);
                            wr.SetBulkData(tag, pmsVR, dicomVR, rd.GetBulkData(tag));
                        }
                        else
                        {
                            MoveDataAttribute(tag, fromDataObject, tag, toDataObject, false);
                        }

                        break;
                    }
                default:
                    {
                        // Representations without a typed branch, such as NotUsed, wildcard or
                        // ambiguous codes and nested objects, are resolved through the source's
                        // dictionary. If the dictionary gives a different code, the copy runs
                        // again with that code: a call with NotUsed for a tag recorded as Int32
                        // re-enters and takes the Int32 branch. If it gives the same code, running
                        // again would loop forever, so the value is moved instead.
                        if (fromDataObject is IDataObjectDictionaryAccess)
                        {
                            int realVR = ((IDataObjectDictionaryAccess)fromDataObject).GetPMSRepresentation(tag);
                            dicomVR = ((IDataObjectDictionaryAccess)fromDataObject).GetDICOMRepresentation(tag);

                            if (realVR == pmsVR)
                            {
                                MoveDataAttribute(tag, fromDataObject, tag, toDataObject, false);
                                break;
                            }

                            CopyAttribute(fromDataObject, tag, realVR, dicomVR, toDataObject, modify);
                            break;
                        }

                        // Without dictionary access the representation cannot be resolved again,
                        // so the value object is moved as it is.
                        MoveDataAttribute(tag, fromDataObject, tag, toDataObject, false);
                        break;
                    }
            }
        }
        /* Copies tags from readAccess to writeAccess*/
        public static void CopyAttributesViaReadAccess(IDataObjectReadAccess readAccess,
                                                        IDataObjectWriteAccess writeAccess,
                                                        IDataObjectAttributeModify modify,
                                                        uint[] tags,
                                                        IDataDictionary dataDictionary,
                                                        string brokerContext)
        {
            // Copies the listed tags in array order. Nested data objects are cloned through
            // CopyDataObjectAttribute with the dictionary and broker context; everything else goes
            // through CopyAttribute. A null list copies nothing, and GetStoredVRInformation throws
            // ArgumentException when readAccess is null.
            if (tags == null)
            {
                return;
            }

            int pmsVR;
            int dicomVR;

            foreach (uint tag in tags)
            {


                GetStoredVRInformation(readAccess, tag, out pmsVR, out dicomVR);
                // Both single and array nested representations are cloned element by element; the
                // single form is written back as a one-element array with its original codes.
                if (pmsVR == (int)PmsRepresentation.DataObjectArray || pmsVR == (int)PmsRepresentation.DataObject)
                {
                    CopyDataObjectAttribute(readAccess, tag, pmsVR, dicomVR, writeAccess, modify, dataDictionary, brokerContext);
                }
                else
                {
                    CopyAttribute(readAccess, tag, pmsVR, dicomVR, writeAccess, modify);
                }
            }
        }

        /* Creates a data object via the factory and copies the attributes into it */
        public static IDataObject CreateDataObject(IDataObject fromDataObject, IDataObjectFactory factory,
            IBulkDataCluster cluster, ref long available,
            ISet<uint> includeList, ISet<uint> excludeList)
        {
            // Factory-route copy that uses fromDataObject.Type as given. Unlike CopyDataObject, it
            // throws on a null source and does not check the factory's result: a null from the
            // factory reaches CopyAttributes and raises ArgumentNullException for toDataObject.
            if (fromDataObject == null)
            {
                throw new ArgumentNullException("fromDataObject");
            }

            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            IDataObject toDataObject = factory.CreateDataObject(fromDataObject.Type);

            CopyAttributes(fromDataObject, toDataObject, factory, cluster, ref available, includeList, excludeList);

            return toDataObject;
        }

        /* Copies attributes from readAccess to writeAccess*/
        public static void CopyAttributes(IDataObject fromDataObject, IDataObject toDataObject, IDataObjectFactory factory,
            IBulkDataCluster cluster, ref long available, ISet<uint> includeList, ISet<uint> excludeList)
        {
            // Core of the factory route. Each source tag is copied when it passes both filters: a
            // null includeList accepts every tag, a null excludeList rejects none, and a tag in
            // both lists is skipped. For example, include {A, B} with exclude {B} copies only A,
            // at this level and inside every nested object. The casts below throw
            // InvalidCastException before any tag is copied if the target lacks write access or
            // attribute modify, or the source lacks read access.
            if (fromDataObject == null)
            {
                throw new ArgumentNullException("fromDataObject");
            }

            if (toDataObject == null)
            {
                throw new ArgumentNullException("toDataObject");
            }

            IDataObjectReadAccess readAccess = (IDataObjectReadAccess)fromDataObject;
            IDataObjectWriteAccess writeAccess = (IDataObjectWriteAccess)toDataObject;
            IDataObjectAttributeModify modify = (IDataObjectAttributeModify)toDataObject;

            uint[] tags = fromDataObject.AttributeTags;

            if (tags != null)
            {
                foreach (uint tag in tags)
                {
                    if ((null == includeList) || includeList.Contains(tag))
                    {
                        if ((null == excludeList) || !excludeList.Contains(tag))
                        {
                            int pmsVR;
                            int dicomVR;

                             GetStoredVRInformation(readAccess, tag, out pmsVR, out dicomVR);

                            // Nested objects go to the private merging overload, which passes the
                            // factory, cluster, budget and both filter sets to the next level
                            // down.
                            if ((pmsVR == (int) PmsRepresentation.DataObjectArray) ||
                                (pmsVR == (int) PmsRepresentation.DataObject))
                            {
                                CopyDataObjectAttribute(
                                    readAccess,
                                    tag,
                                    pmsVR,
                                    dicomVR,
                                    writeAccess,
                                    modify,
                                    factory,
                                    cluster,
                                    ref available,
                                    includeList,
                                    excludeList
                                );
                            }
                            else if (
                                (pmsVR == (int) PmsRepresentation.BulkData) &&
                                (cluster != null)
                            )
                            {
                                // Cluster branch: the source bulk data is copied into new storage
                                // taken from the cluster instead of being shared. available is a
                                // running budget in the units of Size, passed by ref through every
                                // nesting level, and the cluster grows only when the next item
                                // does not fit.
                                IBulkData bulkData = GetBulkDataValue(readAccess, tag);

                                if (bulkData != null)
                                {
                                    long size = bulkData.Size;

                                    // The cluster grows by at least 4194304, or by the item size
                                    // if that is larger, so one extension can absorb several later
                                    // small items. Example: available 1000000 and size 3000000
                                    // extend by 4194304 to 5194304, leaving 2194304 after this
                                    // item. A following item of size 10000000 extends by 10000000,
                                    // which again leaves 2194304.
                                    if (available < size)
                                    {
                                        long extendSize = Math.Max(
                                            4194304L,
                                            size
                                        );
                                        cluster.Extend(extendSize);
                                        available = available + extendSize;
                                    }

                                    IBulkData copyBulkData = cluster.CreateBulkData(size);
                                    available = available - size;

                                    // Copy receives the source first and the new cluster storage
                                    // second, matching the CopyBulk parameters source and target.
                                    // The new storage is then written with the source's DICOM
                                    // code.
                                    Copy(bulkData, copyBulkData);

                                    SetBulkDataValue(
                                        writeAccess,
                                        tag,
                                        copyBulkData,
                                        dicomVR
                                     );
                                }
                                else
                                {
                                    // A bulk-data tag without a value is recreated valueless in
                                    // the target rather than skipped.
                                    modify.SetAttributeNoValue(
                                        tag, 
                                        (int) PmsRepresentation.BulkData,
                                        dicomVR 
                                     );
                                }
                            }
                            else
                            {
                                // Everything else, including bulk data when no cluster was given,
                                // goes through CopyAttribute.
                                CopyAttribute(readAccess, tag, pmsVR, dicomVR, writeAccess, modify);
                            }
                        }
                    }
                }
            }
        }

        public static void CopyAllAttributeValuesViaReadAccessRecursively(IDataObject fromDataObject,
                                                          IDataObject toDataObject,
                                                          IDataDictionary dataDictionary,
                                                          string brokerContext)
        {
            // Merging form of the read-access copy. Plain values are overwritten in the target,
            // while nested objects already in the target at the same index are updated in place
            // rather than replaced. There is no null check: a null source throws
            // NullReferenceException at AttributeTags, and the casts throw when an interface is
            // missing.
            IDataObjectReadAccess readAccess = (IDataObjectReadAccess)fromDataObject;
            IDataObjectWriteAccess writeAccess = (IDataObjectWriteAccess)toDataObject;
            IDataObjectAttributeModify modify = (IDataObjectAttributeModify)toDataObject;

            uint[] tags = fromDataObject.AttributeTags;

            if (tags != null)
            {
                int pmsVR, dicomVR;

                foreach (uint tag in tags)
                {
                    GetStoredVRInformation(readAccess, tag, out pmsVR, out dicomVR);

                    if (pmsVR == (int)PmsRepresentation.DataObjectArray || pmsVR == (int)PmsRepresentation.DataObject)
                    {
                        CopyAttributeValuesOfDataObjectAttributeRecursively(readAccess, tag, pmsVR, dicomVR, writeAccess, modify, dataDictionary, brokerContext);
                    }
                    else
                    {
                        CopyAttribute(readAccess, tag, pmsVR, dicomVR, writeAccess, modify);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the target's nested objects under tag with fresh broker-route copies of the
        /// source's, made with the given dictionary and broker context. An element for which
        /// CopyDataObjectViaReadAccess returns null, such as a null entry, stays null in the
        /// written array. An absent or empty source array becomes a valueless attribute when modify
        /// is given, and a null SetDataObject otherwise.
        /// </summary>
        public static void CopyDataObjectAttribute(IDataObject fromDataObject, uint tag,
                                                   int pmsVR, int dicomVR, IDataObject toDataObject,
                                                   IDataObjectAttributeModify modify,
                                                   IDataDictionary dataDictionary,
                                                   string brokerContext)
        {
            // Custom fix with native due to attributeValue already deleted.
            IDataObjectReadAccess readAccess = (IDataObjectReadAccess)fromDataObject;
            IDataObjectWriteAccess writeAccess = (IDataObjectWriteAccess)toDataObject;

            IDataObject[] originals = readAccess.GetDataObject(tag);

            if (originals != null && originals.Length > 0)
            {
                // One clone per source element, in the same order as the source.
                IDataObject[] clones = new IDataObject[originals.Length];

                // Copy the representation of each data object ...

                for (int i = 0; i < originals.Length; i++)
                {
                    clones[i] = CopyDataObjectViaReadAccess(originals[i], dataDictionary, brokerContext);
                }

                writeAccess.SetDataObject(tag, pmsVR, dicomVR, clones);
            }
            else
            {
                if (modify != null)
                {
                    modify.SetAttributeNoValue(tag, pmsVR, dicomVR);
                }
                else
                {
                    writeAccess.SetDataObject(tag, pmsVR, dicomVR, null);
                }
            }
        }

        /// <summary>
        /// Merges the source's nested objects into the target's, index by index. Source 3 and
        /// target 1: element 0 is updated in place, elements 1 and 2 are new clones, and the
        /// 3-element array is written. Source 1 and target 3: element 0 is updated and a 1-element
        /// array is written, which drops the target's other two. Equal lengths: the objects are
        /// updated in place and nothing is written. A null source array makes the tag valueless
        /// through modify, which must then not be null.
        /// </summary>
        private static void CopyAttributeValuesOfDataObjectAttributeRecursively(IDataObject fromDataObject, uint tag,
                                                   int pmsVR, int dicomVR,
                                                   IDataObject toDataObject,
                                                   IDataObjectAttributeModify modify,
                                                   IDataDictionary dataDictionary,
                                                   string brokerContext)
        {
            IDataObjectReadAccess readAccess = (IDataObjectReadAccess)fromDataObject;
            IDataObjectReadAccess writeReadAccess = (IDataObjectReadAccess)toDataObject;

            IDataObject[] originals = readAccess.GetDataObject(tag);

            if (originals != null)
            {
                IDataObject[] originalInToDataObject = writeReadAccess.GetDataObject(tag);

                // A null target array is treated as empty, so every source element becomes a
                // clone.
                if (originalInToDataObject == null)
                {
                    originalInToDataObject = new IDataObject[0];
                }

                IDataObject[] clones = new IDataObject[originals.Length];

                int minNumber = originalInToDataObject.Length;

                if (originals.Length < minNumber)
                {
                    minNumber = originals.Length;
                }
                // Copy the representation of each data object ...
                // update the one already existing
                for (int i = 0; i < minNumber; i++)
                {
                    CopyAllAttributeValuesViaReadAccessRecursively(originals[i], originalInToDataObject[i], dataDictionary, brokerContext);
                    clones[i] = originalInToDataObject[i];
                }

                for (int i = originalInToDataObject.Length; i < originals.Length; i++)
                {
                    clones[i] = CopyDataObjectViaReadAccess(originals[i], dataDictionary, brokerContext);
                }

                // Writing only when the lengths differ keeps the target's existing array when
                // every element was updated in place.
                if (clones.Length != originalInToDataObject.Length)
                {
                    ((IDataObjectWriteAccess)toDataObject).SetDataObject(tag, pmsVR, dicomVR, clones);
                }
            }
            else
            {
                modify.SetAttributeNoValue(tag, pmsVR, dicomVR);
            }
        }

        /// <summary>
        /// Factory counterpart of the merge above. Matching indices are updated through
        /// CopyAttributes with the same filters, cluster and budget; extra source elements are
        /// created by the factory from their own type and then filled. The filters act on tags
        /// inside the nested objects, not on which elements exist, so every source element gets a
        /// counterpart.
        /// </summary>
        private static void CopyDataObjectAttribute(IDataObjectReadAccess fromDataObject, uint tag,
                                                   int pmsVR, int dicomVR, IDataObjectWriteAccess toDataObject,
                                                   IDataObjectAttributeModify modify,
                                                   IDataObjectFactory factory,
                                                   IBulkDataCluster cluster, ref long available,
                                                   ISet<uint> includeList, ISet<uint> excludeList)
        {
            IDataObject[] originals = fromDataObject.GetDataObject(tag);

            if (originals != null)
            {
                IDataObject[] originalInToDataObject = ((IDataObjectReadAccess)toDataObject).GetDataObject(tag);

                if (originalInToDataObject == null)
                {
                    originalInToDataObject = new IDataObject[0];
                }

                IDataObject[] clones = new IDataObject[originals.Length];

                for (int i = 0; i < originalInToDataObject.Length && i < originals.Length; i++)
                {
                    CopyAttributes(originals[i], originalInToDataObject[i], factory, cluster, ref available, includeList, excludeList);
                    clones[i] = originalInToDataObject[i];
                }
                for (int i = originalInToDataObject.Length; i < originals.Length; i++)
                {
                    clones[i] = factory.CreateDataObject(originals[i].Type);
                    CopyAttributes(originals[i], clones[i], factory, cluster, ref available, includeList, excludeList);
                }

                // The test also holds when the source has fewer elements; the shorter array then
                // replaces the target's.
                if (clones.Length != originalInToDataObject.Length) // there are more elements in the copy then in Destination 
                {
                    toDataObject.SetDataObject(tag, pmsVR, dicomVR, clones);
                }
            }
            else
            {
                modify.SetAttributeNoValue(tag, pmsVR, dicomVR);
            }
        }

        /// <summary>
        /// Shorthand with no DICOM representation and no dictionary, so nested objects are copied
        /// without DeduceTypeFromTag.
        /// </summary>
        public static void SetAttribute(IDataObject dataObject, uint tag, int pmsVR, IDataAttributeValue val, IDataObjectFactory dataObjectFactory)
        {
            SetAttribute(dataObject, tag, pmsVR, (int)DicomRepresentation.NotUsed, val, dataObjectFactory, null);
        }

        /* Get parameters from IDataAttributeValue and sets to dataobject */
        public static void SetAttribute(IDataObject dataObject, uint tag, int pmsVR, int dicomVR, IDataAttributeValue val, IDataObjectFactory dataObjectFactory, IDataDictionary dataDictionary)
        {
            // Writes a value object under tag by taking out its contents and calling the matching
            // write-access setter. Except for file-mapped byte arrays and bulk data, which are
            // passed on as objects, the target never receives val itself. pmsVR must name the
            // representation val really has: each branch casts val to that interface, and a
            // mismatch throws InvalidCastException.
            if (dataObject == null)
            {
                throw new ArgumentNullException("dataObject", "IDataObjectWriteAccess passed is null");
            }

            if (val == null)
            {
                throw new ArgumentNullException("val", "IDataAttributeValue passed is null");
            }

            IDataObjectWriteAccess wr = (IDataObjectWriteAccess)dataObject;

            switch (pmsVR)
            {
                case (int)PmsRepresentation.ByteArray:
                {
                        // A file-mapped byte array is passed on whole through SetAttributeValue
                        // when the target supports attribute modification, so its elements are not
                        // read into a managed array here.
                        IFileMappedArray fileMapped = val as IFileMappedArray;
                        var modify = dataObject as IDataObjectAttributeModify;
                        if (fileMapped != null && modify != null)
                        {
                            modify.SetAttributeValue(tag, pmsVR, dicomVR, val);
                        }
                        else
                        {   // Fix (b218660): The destination dataobject performes the
                            //copy operation, including deep copy.
                            int length = val.NrOfElements;
                            byte[] data = null;

                            // Elements 0 through length - 1 are fetched, so 4 elements fetch
                            // indices 0 to 3. A length of 0 gives an empty array, and a negative
                            // count leaves data null, which is written as null.
                            if (length > 0)
                            {
                                data = ((IByteArray)val).GetElementsRange(0, length - 1);
                            }
                            else if (length == 0)
                            {
                                data = new byte[0];
                            }

                            wr.SetByte(tag, pmsVR, dicomVR, data);
                        }

                        break;
                    }
                // Binary byte arrays are always read into a managed array, even when file-mapped.
                case (int)PmsRepresentation.ByteArrayForBinary:
                    {
                        /* Get bytes */
                        int length = val.NrOfElements;
                        byte[] data = null;

                        if (length > 0)
                        {
                            data = ((IByteArray)val).GetElementsRange(0, length - 1);
                        }
                        else if (length == 0)
                        {
                            data = new byte[0];
                        }

                        // Fix (b218660): The destination dataobject performes the
                        // copy operation, including deep copy.

                        wr.SetByte(tag, pmsVR, dicomVR, data);

                        break;
                    }
                case (int)PmsRepresentation.Int16:
                    {
                        // Scalar values are written as one-element arrays, the layout the scalar
                        // getters read element 0 from.
                        short num = ((IInt16)val).Value;
                        wr.SetInt16(tag, pmsVR, dicomVR, new short[] { num });
                        break;
                    }
                case (int)PmsRepresentation.Int16Array:
                    {
                        /* Get data */
                        int length = val.NrOfElements;
                        short[] data = null;

                        if (length > 0)
                        {
                            // Array representations follow the same length rule as byte arrays: 0
                            // gives an empty array and a negative count leaves null.
                            data = ((IInt16Array)val).GetElementsRange(0, length - 1);
                        }
                        else if (length == 0)
                        {
                            data = new short[0];
                        }

                        wr.SetInt16(tag, pmsVR, dicomVR, data);
                        break;
                    }
                case (int)PmsRepresentation.UInt16:
                    {
                        ushort num = ((IUInt16)val).Value;
                        wr.SetUInt16(tag, pmsVR, dicomVR, new ushort[] { num });
                        break;
                    }
                case (int)PmsRepresentation.UInt16Array:
                    {
                        /* Get data */
                        int length = val.NrOfElements;
                        ushort[] data = null;

                        if (length > 0)
                        {
                            data = ((IUInt16Array)val).GetElementsRange(0, length - 1);
                        }
                        else if (length == 0)
                        {
                            data = new ushort[0];
                        }

                        wr.SetUInt16(tag, pmsVR, dicomVR, data);
                        break;
                    }
                case (int)PmsRepresentation.Int32:
                    {
                        int num = ((IInt32)val).Value;
                        wr.SetInt32(tag, pmsVR, dicomVR, new int[] { num });
                        break;
                    }
                case (int)PmsRepresentation.Int32Array:
                    {
                        /* Get data */
                        int length = val.NrOfElements;
                        int[] data = null;

                        if (length > 0)
                        {
                            data = ((IInt32Array)val).GetElementsRange(0, length - 1);
                        }
                        else if (length == 0)
                        {
                            data = new int[0];
                        }

                        wr.SetInt32(tag, pmsVR, dicomVR, data);
                        break;
                    }
                case (int)PmsRepresentation.UInt32:
                    {
                        uint num = ((IUInt32)val).Value;
                        wr.SetUInt32(tag, pmsVR, dicomVR, new uint[] { num });
                        break;
                    }
                case (int)PmsRepresentation.UInt32Array:
                    {
                        /* Get data */
                        int length = val.NrOfElements;
                        uint[] data = null;

                        if (length > 0)
                        {
                            data = ((IUInt32Array)val).GetElementsRange(0, length - 1);
                        }
                        else if (length == 0)
                        {
                            data = new uint[0];
                        }

                        wr.SetUInt32(tag, pmsVR, dicomVR, data);
                        break;
                    }
                case (int)PmsRepresentation.Int64:
                    {
                        long num = ((IInt64)val).Value;
                        wr.SetInt64(tag, pmsVR, dicomVR, new long[] { num });
                        break;
                    }
                case (int)PmsRepresentation.Int64Array:
                    {
                        /* Get data */
                        int length = val.NrOfElements;
                        long[] data = null;

                        if (length > 0)
                        {
                            data = ((IInt64Array)val).GetElementsRange(0, length - 1);
                        }
                        else if (length == 0)
                        {
                            data = new long[0];
                        }

                        wr.SetInt64(tag, pmsVR, dicomVR, data);
                        break;
                    }
                case (int)PmsRepresentation.Single:
                    {
                        float num = ((ISingle)val).Value;
                        wr.SetSingle(tag, pmsVR, dicomVR, new float[] { num });
                        break;
                    }
                case (int)PmsRepresentation.SingleArray:
                    {
                        /* Get data */
                        int length = val.NrOfElements;
                        float[] data = null;

                        if (length > 0)
                        {
                            data = ((ISingleArray)val).GetElementsRange(0, length - 1);
                        }
                        else if (length == 0)
                        {
                            data = new float[0];
                        }

                        wr.SetSingle(tag, pmsVR, dicomVR, data);
                        break;
                    }
                case (int)PmsRepresentation.Double:
                    {
                        double num = ((IDouble)val).Value;
                        wr.SetDouble(tag, pmsVR, dicomVR, new double[] { num });
                        break;
                    }
                case (int)PmsRepresentation.DoubleArray:
                    {
                        /* Get data */
                        int length = val.NrOfElements;
                        double[] data = null;

                        if (length > 0)
                        {
                            data = ((IDoubleArray)val).GetElementsRange(0, length - 1);
                        }
                        else if (length == 0)
                        {
                            data = new double[0];
                        }

                        wr.SetDouble(tag, pmsVR, dicomVR, data);
                        break;
                    }
                case (int)PmsRepresentation.String:
                    {
                        string tempString = ((IString)val).Value;
                        wr.SetString(tag, pmsVR, dicomVR, new string[] { tempString });

                        break;
                    }
                case (int)PmsRepresentation.StringArray:
                    {
                        /* Get data */
                        int length = val.NrOfElements;
                        string[] data = null;

                        if (length > 0)
                        {
                            data = ((IStringArray)val).GetElementsRange(0, length - 1);
                        }
                        else if (length == 0)
                        {
                            data = new string[0];
                        }

                        wr.SetString(tag, pmsVR, dicomVR, data);
                        break;
                    }
                case (int)PmsRepresentation.DataObject:
                    {
                        // The nested object is copied before it is written: through the factory
                        // route when a factory is given, otherwise through the broker route with
                        // the DEFAULT broker. With a dictionary and an IPkgDataObject copy, the
                        // copy's type is then deduced from the tag it is stored under.
                        IDataObject dataObjectVal = (IDataObject)val;
                        dataObjectVal = CopyDataObjectViaFactoryDeduceType(tag, dataObjectVal, dataDictionary, dataObjectFactory);//we do the copy already here, since we need to access the dictionary
                        wr.SetDataObject(tag, pmsVR, dicomVR, new IDataObject[] { dataObjectVal });
                        break;
                    }
                case (int)PmsRepresentation.DataObjectArray:
                    {
                        /* Get data */
                        int length = val.NrOfElements;

                        // Each element is copied the same way as a single nested object; a null
                        // element yields a null entry.
                        IDataObject[] data = new IDataObject[length];

                        for (int i = 0; i < length; i++)
                        {
                            IDataObjectArray dataObjectArray = ((IDataObjectArray)val);
                            IDataObject nextObject = dataObjectArray[i];
                            data[i] = CopyDataObjectViaFactoryDeduceType(tag, nextObject, dataDictionary, dataObjectFactory);//we do the copy already here, since we need to access the dictionary
                        }

                        wr.SetDataObject(tag, pmsVR, dicomVR, data);
                        break;
                    }
                case (int)PmsRepresentation.BulkData:
                    {
                        // Bulk data is stored by reference: the value object is wrapped in a
                        // one-element array, not copied.
                        IBulkData[] data = { (IBulkData)val };

                        wr.SetBulkData(tag, pmsVR, dicomVR, data);
                        break;
                    }
                case (int)PmsRepresentation.DataROID:
                    {
                        string tempIdent = ((IDataROID)val).Value;
                        wr.SetDataROID(tag, pmsVR, dicomVR, new string[] { tempIdent });

                        break;
                    }
                case (int)PmsRepresentation.DataROIDArray:
                    {
                        /* Get data */
                        int length = val.NrOfElements;
                        string[] data = null;

                        if (length > 0)
                        {
                            data = ((IDataROIDArray)val).GetElementsRange(0, length - 1);
                        }
                        else if (length == 0)
                        {
                            data = new string[0];
                        }

                        wr.SetDataROID(tag, pmsVR, dicomVR, data);
                        break;
                    }
                default:
                    {
                        // Representations without a branch, NotUsed among them, throw. The private
                        // CopyAttributes therefore fails for any tag that has a value but whose
                        // stored codes are NotUsed.
                        throw new FailException("**unknown** pmsVR " + pmsVR);
                    }
            }
        }

        public static void MoveDataAttribute(uint fromTag, IDataObject fromDataObject,
                                             uint toTag, IDataObject toDataObject,
                                             bool removeOriginal)
        {
            // Copies one value object to toTag on toDataObject with the source's representation
            // codes, and can remove it from the source afterwards. Because the tags may differ, it
            // can also rename an attribute. Nothing happens when either object is null or the
            // source lacks fromTag. The target must implement IDataObjectAttributeModify, and the
            // source must implement IDataObjectWriteAccess when removeOriginal is true.
            if (fromDataObject == null || toDataObject == null)
            {
                return;
            }

            if (fromDataObject.HasAttribute(fromTag))
            {
                int pmsVR, dicomVR;
                // GetStoredVRInformation returns the attribute only for objects without dictionary
                // access; for the others the value is fetched separately below.
                IDataAttribute attr = GetStoredVRInformation(fromDataObject, fromTag, out pmsVR, out dicomVR);

                IDataAttributeValue attrValue;
                if (attr != null)
                {
                    attrValue = attr.Value;
                }
                else
                {
                    attrValue = fromDataObject.GetAttributeValue(fromTag);
                }

                ((IDataObjectAttributeModify)toDataObject).SetAttributeValue(toTag, pmsVR, dicomVR, attrValue);

                // The source entry is removed only after the target write, so a write that throws
                // leaves the source intact.
                if (removeOriginal)
                {
                    ((IDataObjectWriteAccess)fromDataObject).RemoveTag(fromTag);
                }
            }
        }

        /* Calls GetStringRepresentationOfValue with given Representation */
        public static string GetStringRepresentationOfValue(IDataAttributeValue attrValue, bool isInvariantCulture)
        {
            // The value's own runtime interfaces pick the representation before formatting.
            return GetStringRepresentationOfValue(Representation.GetPMSRepresentation(attrValue), attrValue, isInvariantCulture);
        }

        public static string GetStringRepresentationOfValue(PmsRepresentation pmsRepresentation, IDataAttributeValue attrValue, bool isInvariantCulture)
        {
            // Builds readable text for a value under the given representation; null values and
            // values with zero elements print as null. Numbers use the invariant culture when
            // asked, otherwise the current culture (StringBuilder.Append of a number), so 1.5
            // prints as 1,5 under a comma-decimal culture. If the representation does not match
            // the value's interface, the resulting InvalidCastException is caught and the call is
            // retried with the representation detected from the value.
            if (attrValue == null)
            {
                return "null";
            }

            int attrLength = attrValue.NrOfElements;
            if (attrLength == 0)
            {
                return "null";
            }

            StringBuilder sb = new StringBuilder();

            try
            {
                switch (pmsRepresentation)
                {
                    case PmsRepresentation.Int16:
                        {
                            if (isInvariantCulture)
                            {
                                sb.Append(string.Format(CultureInfo.InvariantCulture, "{0}", ((IInt16)attrValue).Value));
                            }
                            else
                            {
                                sb.Append(((IInt16)attrValue).Value);
                            }

                            break;
                        }
                    case PmsRepresentation.UInt16:
                        {
                            if (isInvariantCulture)
                            {
                                sb.Append(string.Format(CultureInfo.InvariantCulture, "{0}", ((IUInt16)attrValue).Value));
                            }
                            else
                            {
                                sb.Append(((IUInt16)attrValue).Value);
                            }

                            break;
                        }
                    case PmsRepresentation.Int32:
                        {
                            if (isInvariantCulture)
                            {
                                sb.Append(string.Format(CultureInfo.InvariantCulture, "{0}", ((IInt32)attrValue).Value));
                            }
                            else
                            {
                                sb.Append(((IInt32)attrValue).Value);
                            }

                            break;
                        }
                    case PmsRepresentation.UInt32:
                        {
                            if (isInvariantCulture)
                            {
                                sb.Append(string.Format(CultureInfo.InvariantCulture, "{0}", ((IUInt32)attrValue).Value));
                            }
                            else
                            {
                                sb.Append(((IUInt32)attrValue).Value);
                            }

                            break;
                        }
                    case PmsRepresentation.Int64:
                        {
                            if (isInvariantCulture)
                            {
                                sb.Append(string.Format(CultureInfo.InvariantCulture, "{0}", ((IInt64)attrValue).Value));
                            }
                            else
                            {
                                sb.Append(((IInt64)attrValue).Value);
                            }

                            break;
                        }
                    case PmsRepresentation.Single:
                        {
                            if (isInvariantCulture)
                            {
                                sb.Append(string.Format(CultureInfo.InvariantCulture, "{0}", ((ISingle)attrValue).Value));
                            }
                            else
                            {
                                sb.Append(((ISingle)attrValue).Value);
                            }

                            break;
                        }
                    case PmsRepresentation.Double:
                        {
                            if (isInvariantCulture)
                            {
                                sb.Append(string.Format(CultureInfo.InvariantCulture, "{0}", ((IDouble)attrValue).Value));
                            }
                            else
                            {
                                sb.Append(((IDouble)attrValue).Value);
                            }

                            break;
                        }
                    // Strings and ROIDs are appended raw, so culture does not apply and a null
                    // string adds nothing.
                    case PmsRepresentation.String:
                        {
                            sb.Append(((IString)attrValue).Value);
                            break;
                        }
                    case PmsRepresentation.DataROID:
                        {
                            sb.Append(((IDataROID)attrValue).Value);
                            break;
                        }
                    // Prints the type, the attribute count and each attribute as name{value} in
                    // ascending tag order, recursing into nested values. For example, a type T
                    // with two tags prints as T 2{NameA{…}, NameB{…}}, and a tag without a value
                    // shows null inside its braces.
                    case PmsRepresentation.DataObject:
                        {
                            IDataObject dataObject = (IDataObject)attrValue;

                            int numAttributes = dataObject.NumberOfAttributes;

                            sb.Append(dataObject.Type);
                            sb.Append(" ");
                            sb.Append(numAttributes);
                            sb.Append("{");

                            uint[] tags = dataObject.AttributeTags;
                            // Array.Sort orders in place the array that AttributeTags returned.
                            // The loop runs to NumberOfAttributes, so the two must agree in size.
                            Array.Sort(tags);

                            for (int i = 0; i < numAttributes; i++)
                            {
                                if (i > 0)
                                {
                                    sb.Append(", ");
                                }

                                // The object's own dictionary is not passed to the name lookup;
                                // null goes in its place.
                                string tagName = Dictionary.Dictionary.GetTagName(tags[i], null, true);
                                sb.Append(tagName);

                                sb.Append("{");
                                IDataAttributeValue value = dataObject.GetAttributeValue(tags[i]);

                                if (value == null)
                                {
                                    sb.Append("null");
                                }
                                else
                                {
                                    sb.Append(GetStringRepresentationOfValue(value, isInvariantCulture));
                                }
                                sb.Append("}");
                            }
                            sb.Append("}");

                            break;
                        }
                    case PmsRepresentation.ByteArray:
                    case PmsRepresentation.ByteArrayForBinary:
                    {
                        IByteArray byteArray = (IByteArray) attrValue;

                        // addEllipsis is true when the element count differs from the array's
                        // capacity, and the capacity is then printed before the braces. For
                        // example, 3 bytes in a capacity of 8 print as 8{1, 2, 3}, and with
                        // capacity 3 as 1, 2, 3. Bytes ignore isInvariantCulture.
                        bool addEllipsis = (attrLength != byteArray.Capacity);

                        if (addEllipsis)
                        {
                            sb.Append(byteArray.Capacity);
                            sb.Append("{");
                        }

                        for (int i = 0; i < attrLength; i++)
                        {
                            if (i > 0)
                            {
                                sb.Append(", ");
                            }

                            sb.Append(byteArray[i]);
                        }

                        if (addEllipsis)
                        {
                            sb.Append("}");
                        }

                        break;
                    }
                    case PmsRepresentation.BulkData:
                        {
                            // Prints size{first bytes}. At most 64 bytes are read, and only from
                            // random-access bulk data; GetBulkSegment's return value replaces size
                            // with the count actually read. For example, an item of Size 100
                            // prints its first 64 bytes followed by ..., while a Size 100 item
                            // without random access prints 100{}.
                            IBulkData bulkData = (IBulkData)attrValue;

                            long size = bulkData.Size;

                            sb.Append(size);
                            sb.Append("{");

                            if (size > 0 && bulkData is IBulkDataRandomAccess)
                            {
                                long realSize = size;

                                if (size > 64)
                                {
                                    size = 64;
                                }

                                byte[] retrievedBytes = new byte[size];
                                size = ((IBulkDataRandomAccess)bulkData).GetBulkSegment(0, size, ref retrievedBytes, 0);

                                for (int i = 0; i < size; i++)
                                {
                                    if (i > 0)
                                    {
                                        sb.Append(", ");
                                    }

                                    sb.Append(retrievedBytes[i]);
                                }

                                // realSize keeps the original size, so the trailing marker appears
                                // whenever fewer bytes were read than the item holds, short reads
                                // included.
                                if (realSize > size)
                                {
                                    sb.Append(" ...");
                                }
                            }

                            sb.Append("}");
                            break;
                        }
                    case PmsRepresentation.Int16Array:
                        {
                            IInt16Array int16Array = (IInt16Array)attrValue;

                            // Same capacity wrapping as byte arrays, but each element honours
                            // isInvariantCulture; the other numeric array cases below follow this
                            // pattern.
                            bool addEllipsis = (attrLength != int16Array.Capacity);

                            if (addEllipsis)
                            {
                                sb.Append(int16Array.Capacity);
                                sb.Append("{");
                            }

                            for (int i = 0; i < attrLength; i++)
                            {
                                if (i > 0)
                                {
                                    sb.Append(", ");
                                }

                                if (isInvariantCulture)
                                {
                                    sb.Append(string.Format(CultureInfo.InvariantCulture, "{0}", int16Array[i]));
                                }
                                else
                                {
                                    sb.Append(int16Array[i]);
                                }
                            }

                            if (addEllipsis)
                            {
                                sb.Append("}");
                            }

                            break;
                        }
                    case PmsRepresentation.UInt16Array:
                        {
                            IUInt16Array uint16Array = (IUInt16Array)attrValue;

                            bool addEllipsis = (attrLength != uint16Array.Capacity);

                            if (addEllipsis)
                            {
                                sb.Append(uint16Array.Capacity);
                                sb.Append("{");
                            }

                            for (int i = 0; i < attrLength; i++)
                            {
                                if (i > 0)
                                {
                                    sb.Append(", ");
                                }

                                if (isInvariantCulture)
                                {
                                    sb.Append(string.Format(CultureInfo.InvariantCulture, "{0}", uint16Array[i]));
                                }
                                else
                                {
                                    sb.Append(uint16Array[i]);
                                }
                            }

                            if (addEllipsis)
                            {
                                sb.Append("}");
                            }

                            break;
                        }
                    case PmsRepresentation.Int32Array:
                        {
                            IInt32Array int32Array = (IInt32Array)attrValue;

                            bool addEllipsis = (attrLength != int32Array.Capacity);

                            if (addEllipsis)
                            {
                                sb.Append(int32Array.Capacity);
                                sb.Append("{");
                            }

                            for (int i = 0; i < attrLength; i++)
                            {
                                if (i > 0)
                                {
                                    sb.Append(", ");
                                }

                                if (isInvariantCulture)
                                {
                                    sb.Append(string.Format(CultureInfo.InvariantCulture, "{0}", int32Array[i]));
                                }
                                else
                                {
                                    sb.Append(int32Array[i]);
                                }
                            }

                            if (addEllipsis)
                            {
                                sb.Append("}");
                            }

                            break;
                        }
                    case PmsRepresentation.UInt32Array:
                        {
                            IUInt32Array uint32Array = (IUInt32Array)attrValue;

                            bool addEllipsis = (attrLength != uint32Array.Capacity);

                            if (addEllipsis)
                            {
                                sb.Append(uint32Array.Capacity);
                                sb.Append("{");
                            }

                            for (int i = 0; i < attrLength; i++)
                            {
                                if (i > 0)
                                {
                                    sb.Append(", ");
                                }

                                if (isInvariantCulture)
                                {
                                    sb.Append(string.Format(CultureInfo.InvariantCulture, "{0}", uint32Array[i]));
                                }
                                else
                                {
                                    sb.Append(uint32Array[i]);
                                }
                            }

                            if (addEllipsis)
                            {
                                sb.Append("}");
                            }

                            break;
                        }
                    case PmsRepresentation.Int64Array:
                        {
                            IInt64Array int64Array = (IInt64Array)attrValue;

                            bool addEllipsis = (attrLength != int64Array.Capacity);

                            if (addEllipsis)
                            {
                                sb.Append(int64Array.Capacity);
                                sb.Append("{");
                            }

                            for (int i = 0; i < attrLength; i++)
                            {
                                if (i > 0)
                                {
                                    sb.Append(", ");
                                }

                                if (isInvariantCulture)
                                {
                                    sb.Append(string.Format(CultureInfo.InvariantCulture, "{0}", int64Array[i]));
                                }
                                else
                                {
                                    sb.Append(int64Array[i]);
                                }
                            }

                            if (addEllipsis)
                            {
                                sb.Append("}");
                            }

                            break;
                        }
                    case PmsRepresentation.SingleArray:
                        {
                            ISingleArray singleArray = (ISingleArray)attrValue;

                            bool addEllipsis = (attrLength != singleArray.Capacity);

                            if (addEllipsis)
                            {
                                sb.Append(singleArray.Capacity);
                                sb.Append("{");
                            }

                            for (int i = 0; i < attrLength; i++)
                            {
                                if (i > 0)
                                {
                                    sb.Append(", ");
                                }

                                if (isInvariantCulture)
                                {
                                    sb.Append(string.Format(CultureInfo.InvariantCulture, "{0}", singleArray[i]));
                                }
                                else
                                {
                                    sb.Append(singleArray[i]);
                                }
                            }

                            if (addEllipsis)
                            {
                                sb.Append("}");
                            }

                            break;
                        }
                    case PmsRepresentation.DoubleArray:
                        {
                            IDoubleArray doubleArray = (IDoubleArray)attrValue;

                            bool addEllipsis = (attrLength != doubleArray.Capacity);

                            if (addEllipsis)
                            {
                                sb.Append(doubleArray.Capacity);
                                sb.Append("{");
                            }

                            for (int i = 0; i < attrLength; i++)
                            {
                                if (i > 0)
                                {
                                    sb.Append(", ");
                                }

                                if (isInvariantCulture)
                                {
                                    sb.Append(string.Format(CultureInfo.InvariantCulture, "{0}", doubleArray[i]));
                                }
                                else
                                {
                                    sb.Append(doubleArray[i]);
                                }
                            }

                            if (addEllipsis)
                            {
                                sb.Append("}");
                            }

                            break;
                        }
                    case PmsRepresentation.StringArray:
                        {
                            IStringArray stringArray = (IStringArray)attrValue;

                            // String and ROID elements are appended raw, with the capacity
                            // wrapping used for numeric arrays.
                            bool addEllipsis = (attrLength != stringArray.Capacity);

                            if (addEllipsis)
                            {
                                sb.Append(stringArray.Capacity);
                                sb.Append("{");
                            }

                            for (int i = 0; i < attrLength; i++)
                            {
                                if (i > 0)
                                {
                                    sb.Append(", ");
                                }

                                sb.Append(stringArray[i]);
                            }

                            if (addEllipsis)
                            {
                                sb.Append("}");
                            }

                            break;
                        }
                    case PmsRepresentation.DataROIDArray:
                        {
                            IDataROIDArray dataROIDArray = (IDataROIDArray)attrValue;

                            bool addEllipsis = (attrLength != dataROIDArray.Capacity);

                            if (addEllipsis)
                            {
                                sb.Append(dataROIDArray.Capacity);
                                sb.Append("{");
                            }

                            for (int i = 0; i < attrLength; i++)
                            {
                                if (i > 0)
                                {
                                    sb.Append(", ");
                                }

                                sb.Append(dataROIDArray[i]);
                            }

                            if (addEllipsis)
                            {
                                sb.Append("}");
                            }

                            break;
                        }
                    case PmsRepresentation.DataObjectArray:
                        {
                            IDataObjectArray dataObjectArray = (IDataObjectArray)attrValue;

                            bool addEllipsis = (attrLength != dataObjectArray.Capacity);

                            if (addEllipsis)
                            {
                                sb.Append(dataObjectArray.Capacity);
                                sb.Append("{");
                            }

                            for (int i = 0; i < attrLength; i++)
                            {
                                if (i > 0)
                                {
                                    sb.Append(", ");
                                }

                                IDataObject tempDataObject = dataObjectArray[i];
                                // Each element is formatted as a single data object, without
                                // detecting its representation again.
                                sb.Append(GetStringRepresentationOfValue(PmsRepresentation.DataObject, (IDataAttributeValue)tempDataObject, isInvariantCulture));
                            }

                            if (addEllipsis)
                            {
                                sb.Append("}");
                            }

                            break;
                        }
                    case PmsRepresentation.NotUsed:
                    case PmsRepresentation.Int16OrByteArray:
                    case PmsRepresentation.UInt16OrInt16:
                    case PmsRepresentation.UInt16OrInt16Array:
                    case PmsRepresentation.Wildcard:
                        {
                            // Non-specific representations are replaced by the one detected from
                            // the value. If detection returns the same non-specific code, the text
                            // reports this instead of recursing forever.
                            PmsRepresentation rep = Representation.GetPMSRepresentation(attrValue);

                            if (rep == pmsRepresentation)
                            {
                                String error = "Could not determine actual pmsRepresentation " + rep;
                                return error;
                            }
                            else
                            {
                                return GetStringRepresentationOfValue(rep, attrValue, isInvariantCulture);
                            }
                        }
                    default:
                        {
                            // Any other representation is returned as a description built from the
                            // representation and the value, not as formatted data.
                            return "Unknown pmsRepresentation " + pmsRepresentation + " for " + attrValue;
                        }
                }
            }
            catch (InvalidCastException)
            {
                // Text built before the failed cast is dropped along with the builder, and the
                // whole value is formatted again from the representation detected on it.
                PmsRepresentation rep = Representation.GetPMSRepresentation(attrValue);
                return GetStringRepresentationOfValue(rep, attrValue, isInvariantCulture);
            }

            return sb.ToString();
        }

        public static IDataAttribute GetStoredVRInformation(IDataObject inObject, uint requiredTag, out int pmsVR, out int dicomVR)
        {
            // Looks up the PMS and DICOM representation codes for a tag. Objects with dictionary
            // access answer from the dictionary and null is returned. Other objects answer from
            // the stored attribute, which is returned so MoveDataAttribute can reuse its value. A
            // tag with no attribute leaves both codes at NotUsed. A null object throws
            // ArgumentException, not ArgumentNullException.
            if (inObject == null)
            {
                throw new ArgumentException("Data object can not be null");
            }

            IDataAttribute attr = null;

            pmsVR = (int)PmsRepresentation.NotUsed;
            dicomVR = (int)DicomRepresentation.NotUsed;

            IDataObjectDictionaryAccess dictAccess = inObject as IDataObjectDictionaryAccess;

            if (dictAccess != null)
            {
                pmsVR = dictAccess.GetPMSRepresentation(requiredTag);
                dicomVR = dictAccess.GetDICOMRepresentation(requiredTag);
            }
            else
            {

                attr = inObject.GetAttribute(requiredTag);

                if (attr != null)
                {
                    pmsVR = attr.PMSRepresentation;
                    dicomVR = attr.DICOMRepresentation;
                }
            }

            return attr;
        }

        #endregion Other utility methods
        
        /// <summary>
        /// Value-route attribute copy shared by CopyDataObject and CopyDataObjectViaFactory. Each
        /// tag's value object goes through SetAttribute with its stored codes, and tags without a
        /// value are recreated valueless. No filtering or bulk-data cluster is involved.
        /// </summary>
        private static void CopyAttributes(
            IDataObject fromDataObject, 
            IDataObject toDataObject, 
            IDataObjectFactory dataObjectFactory,
            IDataDictionary dataDictionary)
        {
            int pmsVR;
            int dicomVR;

            uint[] tags = fromDataObject.AttributeTags;

            if (tags != null && tags.Length > 0)
            {
                for (int i = 0; i < tags.Length; i++)
                {
                    uint thisTag = tags[i];

                    IDataAttributeValue val = fromDataObject.GetAttributeValue(thisTag);

                    GetStoredVRInformation(fromDataObject, thisTag, out pmsVR, out dicomVR);

                    if (val != null)
                    {
                        SetAttribute(toDataObject, thisTag, pmsVR, dicomVR, val, dataObjectFactory, dataDictionary);
                    }
                    else
                    {
                        ((IDataObjectAttributeModify)toDataObject).SetAttributeNoValue(thisTag, pmsVR, dicomVR);
                    }
                }
            }
        }
        
        
        private static IDataObject InitDataObjectCopy(IDataObject originalDataObject, IDataDictionary dataDict,
            string brokerContext)
        {
            // Prepares an empty copy for the broker route: the same kind of object, the dictionary
            // from GetDataDictionary if the copy accepts one, and the ROID when both sides allow
            // it. Init is left to the caller, which runs it after these steps.
            if (originalDataObject == null)
            {
                return null;
            }

            IDataObject copy = CreateDataObject(originalDataObject, brokerContext);

            if (copy == null)
            {
                return null;
            }

            IDataDictionary dict = GetDataDictionary(originalDataObject, dataDict);

            if (copy is ISetDictionary)
            {
                ((ISetDictionary)copy).Dictionary = dict;
            }

            CopyROID(originalDataObject, copy);

            return copy;
        }

        /* Uses IBroker to create either a hierarchical or persistent object or a simple dataobject */
        private static IDataObject CreateDataObject(IDataObject originalDataObject, string brokerContext)
        {
            // A null context is mapped to the DEFAULT name before lookup, so every route through
            // here resolves its broker by name.
            if (originalDataObject == null)
            {
                return null;
            }

            if (brokerContext == null)
            {
                brokerContext = "DEFAULT";
            }

            return CreateDataObject(originalDataObject, BrokerUtilities.GetBroker(brokerContext));
        }

        /* Uses IBroker to create either a hierarchical or persistent object or a simple dataobject */
        private static IDataObject CreateDataObject(IDataObject originalDataObject, IBroker broker)
        {
            // The copy mirrors the source's kind. An object that is both persistent and
            // hierarchical gets a persistent copy, because that test comes first.
            if (originalDataObject == null)
            {
                return null;
            }

            IDataObject copy;

            if (originalDataObject is IPersistentDataObject)
            {
                copy = CreatePersistentDataObject(broker);
            }
            else if (originalDataObject is IHierarchicalDataObject)
            {
                copy = CreateHierarchicalDataObject(broker);
            }
            else
            {
                copy = CreateDataObject(broker);
            }

            return copy;
        }
        /* Creates dataobject passed in using passed factory */
        private static IDataObject CreateDataObjectViaFactory(IDataObject dataObject, IDataObjectFactory dataObjectFactory)
        {
            // Asks the factory for an object of the source's type, or of the foreign type when it
            // has none. Any exception from the factory is caught and reported as null, which makes
            // CopyDataObjectViaFactory return null.
            IDataObject copy;

            try
            {
                string thisType = GetObjectType(dataObject);
                copy = dataObjectFactory.CreateDataObject(thisType);
            }
            //can allow to fail since we at the end create some anyway
            catch (System.Exception)
            {
                return null;
            }

            return copy;
        }

        private static void CopyAttributesViaReadAccess(IDataObject fromDataObject,
                                                        IDataObject toDataObject,
                                                        IDataDictionary dataDictionary, string brokerContext)
        {
            // Casts both objects to the interfaces the tag-list overload needs and copies every
            // source tag; the target must support both writing and attribute modification.
            IDataObjectReadAccess readAccess = (IDataObjectReadAccess)fromDataObject;
            IDataObjectWriteAccess writeAccess = (IDataObjectWriteAccess)toDataObject;
            IDataObjectAttributeModify modify = (IDataObjectAttributeModify)toDataObject;

            uint[] tags = fromDataObject.AttributeTags;
            CopyAttributesViaReadAccess(readAccess, writeAccess, modify, tags, dataDictionary, brokerContext);
        }

        private static IDataObject CopyDataObjectViaFactoryDeduceType(uint tag, IDataObject nextObject, IDataDictionary dataDictionary, IDataObjectFactory dataObjectFactory)
        {
            // Copies one nested object for SetAttribute. When a dictionary is given and the copy
            // is an IPkgDataObject, the copy derives its type from the tag it will be stored
            // under, with null as DeduceTypeFromTag's second argument. A null input gives null.
            IDataObject copy = CopyDataObjectViaFactory(nextObject, dataDictionary, dataObjectFactory);
            if (dataDictionary != null && copy is IPkgDataObject)
            {
                ((IPkgDataObject)copy).DeduceTypeFromTag(tag, null);
            }
            return copy;
        }



        private static IDataDictionary GetDataDictionary(IDataObject dataObject, IDataDictionary dataDict)
        {
            // Chooses the dictionary for a copy: an explicit dataDict wins, then the source's own
            // through IGetDataDictionary, then PIIMDictionary. For example, with a null dataDict
            // and a source without IGetDataDictionary, PIIMDictionary is used. Any exception
            // during the choice yields null instead of propagating.
            IDataDictionary dict = null;

            try
            {
                if (dataDict != null)
                {
                    dict = dataDict;
                }
                else if (dataObject is IGetDataDictionary)
                {
                    dict = ((IGetDataDictionary)dataObject).Dictionary;
                }

                if (dict == null)
                {
                    dict = Dictionary.Dictionary.PIIMDictionary;
                }
            }
            catch (System.Exception)
            {
                return null;
            }

            return dict;
        }

        private static IDataDictionary SetDataDictionary(IDataObject dataObject, IDataObject copy, IDataDictionary dataDict)
        {
            // Sets the chosen dictionary on copies that accept one. An exception from the setter
            // also yields null, which the caller then passes on to SetAttribute.
            IDataDictionary dict;

            try
            {
                dict = GetDataDictionary(dataObject, dataDict);

                if (copy is ISetDictionary)
                {
                    ((ISetDictionary)copy).Dictionary = dict;
                }
            }
            catch (System.Exception)
            {
                return null;
            }

            return dict;
        }

        private static void CopyROID(IDataObject original, IDataObject copy)
        {
            // The ROID is carried over only from a persistent source to a copy that allows setting
            // it; every other combination leaves the copy's ROID untouched.
            if (original is IPersistentDataObject && copy is IPersistentDataObjectInit)
            {
                ((IPersistentDataObjectInit)copy).ROID = ((IPersistentDataObject)original).ROID;
            }
        }

        private static string GetObjectType(IDataObject dataObject)
        {
            // A null object or a null Type gives DataAccessConstants.foreign, so callers receive
            // that constant instead of null.
            string thisType;

            if (dataObject == null || dataObject.Type == null)
            {
                thisType = DataAccessConstants.foreign;
            }
            else
            {
                thisType = dataObject.Type;
            }

            return thisType;
        }

        private static T[] CloneArray<T>(T[] src)
        {
            // Shallow copy: a new array of the same length holding the same element values. Null
            // stays null, and an empty array becomes a new empty array.
            T[] dest = null;

            if (src != null)
            {
                dest = new T[src.Length];
                Array.Copy(src, 0, dest, 0, src.Length);
            }

            return dest;
        }

        #endregion Methods

        #region Fields

        /// <summary>
        /// Text for the null checks in the setters. It is passed as the only string argument to
        /// ArgumentNullException, which takes it as the parameter name.
        /// </summary>
        internal static string nullDataObject = "null value passed for data object";

        /// <summary>
        /// The shape the reflected BulkDataCopyTo must have: two IBulkData parameters and no return
        /// value.
        /// </summary>
        private delegate void CopyBulk(IBulkData source, IBulkData target);

        /// <summary>
        /// Assigned only by the static constructor; being readonly, it cannot be bound again
        /// afterwards.
        /// </summary>
        private static readonly CopyBulk Copy;

        #endregion Fields
    }
}
