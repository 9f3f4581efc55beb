namespace EldaVan.FDTD {
    /// <summary>
    /// Physical constants of air used by the simulation.
    /// </summary>
    struct AirIntrinsicProperties {
        internal const float SPL0 = 0.00002f; // 20 uPa = 0 SPL
        /// <summary>
        /// Decay rate of 60 dB in 0.02 s, which averages 3 dB per millisecond.
        /// </summary>
        internal const float dB60 = .02f; // 60dB decay in 0.02 s; i.e. -3dB every 1ms.
        internal static readonly float R0 = 1.2041f; // at 20degC
        internal static readonly float C0 = 343;
        /// <summary>
        /// Characteristic impedance R0*C0, about 1.2041*343 ≈ 413 kg/(m²·s).
        /// </summary>
        internal static readonly float Impedance = R0*C0;
        
        /// <summary>
        /// Bulk modulus R0*C0², about 1.2041*343² ≈ 141,660 Pa.
        /// </summary>
        internal static readonly float Rk = R0*C0*C0;
    }
}
