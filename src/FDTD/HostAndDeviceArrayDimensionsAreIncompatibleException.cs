/*
 * Exception type with no message or data; only its type carries meaning.
 */
using System;

namespace EldaVan.FDTD
{
    class HostAndDeviceArrayDimensionsAreIncompatibleException : Exception {
        public HostAndDeviceArrayDimensionsAreIncompatibleException() : base() {
            
        }
    }
}
