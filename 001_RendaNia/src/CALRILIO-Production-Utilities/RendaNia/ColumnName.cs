/*
 * Declares a serializable enum of nine members, Column0 through Column8, valued 0 through 8 by
 * default.
 */
using System;
using RendaNia;

namespace RendaNia
{
    [Serializable]
    public enum ColumnName
    {
        Column0,
        Column1,
        Column2,
        Column3,
        Column4,
        Column5,
        Column6,
        Column7,
        Column8
    }
}
