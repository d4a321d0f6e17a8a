/*
 * Declares the callback type used to hand an exception to a handler.
 */
using System;
using VFC.CommInterfaces;
using VFC.Serial;
using VFC.CommUtils;

namespace DeviceScan
{
    public delegate void ThrowExceptionDelegate(Exception exception);
}
