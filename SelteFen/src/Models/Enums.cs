using System.Runtime.Serialization;

namespace SelteFen.Models
{
    /// <summary>
    /// A result constant.
    /// </summary>
    public enum ResponseType
    {
        /// <summary>
        /// The successful.
        /// </summary>
        [EnumMember]
        Success = 1,

        /// <summary>
        /// The failure.
        /// </summary>
        [EnumMember]
        Failure = 2,

        /// <summary>
        /// The out of date.
        /// </summary>
        [EnumMember]
        AppOutOfDate = 3
    }



    /// <summary>
    /// A terminal operating system type : iOS, Android, etc
    /// </summary>
    public enum TerminalOsType
    {
        /// <summary>
        /// iOS.
        /// </summary>
        [EnumMember]
        iOS = 2,
        /// <summary>
        /// Android.
        /// </summary>
        [EnumMember]
        Android = 1
    }




    /// <summary>
    /// A serial sequence constant for auto generation of codes, ids, etc
    /// </summary>
    public enum SerialSequenceType
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 matches no member.
        /// </summary>
        [EnumMember]
        NumericToAlpha = 1,

        [EnumMember]
        AlphaToNumeric = 2,

        [EnumMember]
        AlphaNumeric = 3,

        [EnumMember]
        NumericOnly = 4,

        [EnumMember]
        AlphaOnly = 5,

        /// <summary>
        /// The numbers are fixed values, and 6 is unused, so keep 7 rather than renumbering.
        /// </summary>
        [EnumMember]
        OneByOne = 7,
    }
}
