using System;

namespace OscSimpl
{
    /// <summary>
    /// Used to determine the type of the read argument, when dealing with a OscInMessage.
    /// </summary>
    public enum OscMessageType
    {
        /// <summary>
        /// When the Osc packet type is an OscMessage.
        /// </summary>
        OscMessage,

        /// <summary>
        /// When the current argument type is float.
        /// </summary>
        Float,

        /// <summary>
        /// When the current argument type is double.
        /// </summary>
        Double,

        /// <summary>
        /// When the current argument type is int.
        /// </summary>
        Int,

        /// <summary>
        /// When the current argument type is a long.
        /// </summary>
        Long,

        /// <summary>
        /// When the current argument type is a string.
        /// </summary>
        String,

        /// <summary>
        /// When the current argument type is a char.
        /// </summary>
        Char,

        /// <summary>
        /// When the current argument type is a bool.
        /// </summary>
        Bool,

        /// <summary>
        /// When the current argument type is a color.
        /// </summary>
        Color,

        /// <summary>
        /// When the current argument type is a byte array.
        /// </summary>
        Blob,

        /// <summary>
        /// When the current argument type is a Timetag.
        /// </summary>
        TimeTag,

        /// <summary>
        /// When the current argument type is a T, F, I, N or [ to ].
        /// </summary>
        ImpulseNullEmpty,
    }
}
