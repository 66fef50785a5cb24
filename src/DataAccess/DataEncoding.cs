namespace Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess
{

    // Following are the supported Dicom Representations
    /// <summary>
    /// The DICOM Representation enumerates the DICOM data formats and encodings permitted for values within a DICOM DataObject.
    /// </summary>
    public enum DicomRepresentation : short
    {
        /// <summary>
        /// This value is invalid and must not be used.
        /// </summary>
        Illegal = -2,
        /// <summary>
        /// This value is invalid and must not be used.
        /// </summary>
        NotUsed = -1,
        /// <summary>
        /// Application Entity
        /// </summary>
        AE = 0,
        /// <summary>
        /// Age String
        /// </summary>
        AS = 1,
        /// <summary>
        /// Attribute Tag
        /// </summary>
        AT = 2,
        /// <summary>
        /// Code String
        /// </summary>
        CS = 3,
        /// <summary>
        /// Date String
        /// </summary>
        DA = 4,
        /// <summary>
        /// Decimal String
        /// </summary>
        DS = 5,
        /// <summary>
        /// Date Time String
        /// </summary>
        DT = 6,
        /// <summary>
        /// Floating Point Single
        /// </summary>
        FL = 7,
        /// <summary>
        /// Floating Point Double
        /// </summary>
        FD = 8,
        /// <summary>
        /// Integer String
        /// </summary>
        IS = 9,
        /// <summary>
        /// Long String
        /// </summary>
        LO = 10,
        /// <summary>
        /// Long Text
        /// </summary>
        LT = 11,
        /// <summary>
        /// Other Byte String
        /// </summary>
        OB = 12,
        /// <summary>
        /// Other Word String
        /// </summary>
        OW = 13,
        /// <summary>
        /// Person Name
        /// </summary>
        PN = 14,
        /// <summary>
        /// Short String
        /// </summary>
        SH = 15,
        /// <summary>
        /// Signed Long
        /// </summary>
        SL = 16,
        /// <summary>
        /// Sequence of Items
        /// </summary>
        SQ = 17,
        /// <summary>
        /// Signed Short
        /// </summary>
        SS = 18,
        /// <summary>
        /// Short Text
        /// </summary>
        ST = 19,
        /// <summary>
        /// Time String
        /// </summary>
        TM = 20,
        /// <summary>
        /// Unique Identifier(UID)
        /// </summary>
        UI = 21,
        /// <summary>
        /// Unsigned Long
        /// </summary>
        UL = 22,
        /// <summary>
        /// Unknown data
        /// </summary>
        UN = 23,
        /// <summary>
        /// Unsigned Short
        /// </summary>
        US = 24,
        /// <summary>
        /// Unlimited Text
        /// </summary>
        UT = 25,
        /// <summary>
        /// Other Float String
        /// </summary>
        OF = 26,
        /// <summary>
        /// This value is based upon conformance statements from different product implementations.
        /// Some products which use OB and OW in their conformance statements, actually intended
        /// for these to mean Unknown Data. Therefore, for the purposes of generality, this value
        /// will be set to UN when pixel data elements are being validated.
        /// </summary>
        OW_OB = 1000,
        /// <summary>
        /// US or SS specifier
        /// </summary>
        US_SS = 1001,
        /// <summary>
        /// US or SS or OW specifier
        /// </summary>
        US_SS_OW = 1002,
        /// <summary>
        /// This value is invalid and must not be used, using just this value will lead to OB OW data
        /// </summary>
        Wildcard = 1003
    };

    /// <summary>
    /// The PMS representation enumerates the PMS data formats and encodings permitted for values within a PMS DataObject.
    /// </summary>
    public enum PmsRepresentation : short
    {
        /// <summary>
        /// This value is invalid and must not be used.
        /// </summary>
        Illegal = -2,
        /// <summary>
        /// This value is invalid and must not be used.
        /// </summary>
        NotUsed = -1,
        /// <summary>
        /// ByteArray
        /// </summary>
        ByteArray = 0,
        /// <summary>
        /// Int16
        /// </summary>
        Int16 = 1,
        /// <summary>
        /// Int16Array
        /// </summary>
        Int16Array = 2,
        /// <summary>
        /// UInt16
        /// </summary>
        UInt16 = 3,
        /// <summary>
        /// UInt16Array
        /// </summary>
        UInt16Array = 4,
        /// <summary>
        /// Int32
        /// </summary>
        Int32 = 5,
        /// <summary>
        /// Int32Array
        /// </summary>
        Int32Array = 6,
        /// <summary>
        /// UInt32
        /// </summary>
        UInt32 = 7,
        /// <summary>
        /// UInt32Array
        /// </summary>
        UInt32Array = 8,
        /// <summary>
        /// Int64
        /// </summary>
        Int64 = 9,
        /// <summary>
        /// Int64Array
        /// </summary>
        Int64Array = 10,
        /// <summary>
        /// Single
        /// </summary>
        Single = 11,
        /// <summary>
        /// SingleArray
        /// </summary>
        SingleArray = 12,
        /// <summary>
        /// Double
        /// </summary>
        Double = 13,
        /// <summary>
        /// DoubleArray
        /// </summary>
        DoubleArray = 14,
        /// <summary>
        /// String
        /// </summary>
        String = 15,
        /// <summary>
        /// StringArray
        /// </summary>
        StringArray = 16,
        /// <summary>
        /// DataROID
        /// </summary>
        DataROID = 17,
        /// <summary>
        /// DataROIDArray
        /// </summary>
        DataROIDArray = 18,
        /// <summary>
        /// DataObject
        /// </summary>
        DataObject = 19,
        /// <summary>
        /// DataObjectArray
        /// </summary>
        DataObjectArray = 20,
        /// <summary>
        /// BulkData 
        /// </summary>
        BulkData = 21,
        /// <summary>
        /// ByteArrayForBinary
        /// </summary>
        ByteArrayForBinary = 22,
        /// <summary>
        /// UnknownObject
        /// </summary>
        UnknownObject = 23,
        /// <summary>
        /// This value is based upon conformance statements from different product implementations.
        /// Some products which use OB and OW in their conformance statements, actually intended
        /// for these to mean Unknown Data. Therefore, for the purposes of generality, this value
        /// will be set to UN when pixel data elements are being validated.
        /// </summary>
        Int16OrByteArray = 1000,
        /// <summary>
        /// US or SS specifier
        /// </summary>
        UInt16OrInt16 = 1001,
        /// <summary>
        /// US or SS array specifier
        /// </summary>
        UInt16OrInt16Array = 1002,
        /// <summary>
        /// This value is invalid and must not be used, using just this value will lead to OB OW data
        /// </summary>
        Wildcard = 1003
    };

}
