using System;

namespace NorraNix
{
    public class EXUID
    {
        /// <summary>
        /// Bit layout of a 32-bit identifier: bits 0-18 hold data, bit 19 is the non-guid flag,
        /// bits 20-29 the class and bits 30-31 the type.
        /// </summary>
        public const int ClassShift = 20;               // Number of bits shifted to convert class uid into class enumeration
        public const int TypeShift = 30;                // Number of bits shifted to convert type uid into type enumeration
        public const int NonGuidBitShift = 19;          // Number of bits shifted to convert NonGuid into Nonguid enumeration

        // Each EXUID has a number of different representations depending on context
        public const uint DataMask    = 0x0007ffff;     // Raw data mask (lower 19 bits)
        public const uint NonGuidMask = 0x00080000;     // Non guid mask (bit 19)
        public const uint ClassMask   = 0x3ff00000;     // Class shifted mask (shift right 20 bits)
        public const uint TypeMask    = 0xc0000000;     // Type shifted mask  (upper 2 bits)(shift right 30 bits)

        /// <summary>
        /// These combine a type value with the non-guid bit, e.g. Index = Game (0x40000000) |
        /// NonGuidMask (0x00080000) = 0x40080000.
        /// </summary>
        public const uint Ref         = 0x00080000;
        public const uint Index       = 0x40080000;
        public const uint Type3       = 0x80080000;
        public const uint Type4       = 0xc0080000;

        /// <summary>
        /// Type values occupy only the top two bits, so OR-ing one into an identifier leaves the
        /// lower 30 bits unchanged.
        /// </summary>
        public const uint Engine      = 0x00000000;     // Type 0000 - created by the Engine
        public const uint Game        = 0x40000000;     // Type 0100 - created by the game
        public const uint Middleware  = 0x80000000;     // Type 1000 - created by the Middleware   
        public const uint Runtime     = 0xc0000000;     // Type 1100 - created by the Runtime
    }

    public class AssetType
    {
        public AssetType() { Value = 0; }
        public AssetType(string name, uint value) { Name = name; Value = value; }

        public string Name { get; set; }
        public uint Value { get; set; }
    }

    /// <summary>
    /// Base for identifiers read from the database; Value is the raw id, and TypeValue is that id
    /// with its type bits OR-ed in.
    /// </summary>
    public abstract class UID
    {
        public string AssetType { get; set; }
        public string Name { get; set; }
        public uint Value { get; set; }
        public uint TypeValue { get; set; }

        public UID() { Value = 0; TypeValue = 0; }
        public UID(string assetType, string name, uint value, uint typeValue) { AssetType = assetType; Name = name; Value = value; TypeValue = typeValue; }
    }

    public class GUID : UID
    {
        public string Filename { get; set; }

        public GUID() { }
        public GUID(string assetType, string name, uint value, uint typeValue, string filename) : base(assetType, name, value, typeValue)
        { Filename = filename; }
    }

    public class FUID : UID
    {
        public FUID() { }
        public FUID(string assetType, string name, uint value, uint typeValue) : base(assetType, name, value, typeValue) { }
    }
}
