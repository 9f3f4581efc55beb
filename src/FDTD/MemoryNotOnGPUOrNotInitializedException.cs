/*
 * Exception type with no message or fields; only its type distinguishes it.
 */
using System;

namespace EldaVan.FDTD
{
    class MemoryNotOnGPUOrNotInitializedException : Exception {
        public MemoryNotOnGPUOrNotInitializedException() {
        }
    }
}
