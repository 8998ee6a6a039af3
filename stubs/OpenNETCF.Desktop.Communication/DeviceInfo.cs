// Stands in for OpenNETCF.Desktop.Communication's device information types: only the members
// that CabDeployer uses, at their Windows CE values.
namespace OpenNETCF.Desktop.Communication
{
    /// <summary>
    /// Empty here, unlike the Win32 OSVERSIONINFO, which carries fields such as dwMajorVersion and
    /// dwMinorVersion.
    /// </summary>
    public struct OSVERSIONINFO
    {
    }

    public struct SYSTEM_INFO
    {
        public ProcessorType dwProcessorType;
    }

    public struct STORE_INFORMATION
    {
        public int dwFreeSize;
    }

    public enum ProcessorType
    {
        PROCESSOR_INTEL_386 = 386,
        PROCESSOR_INTEL_486 = 486,
        PROCESSOR_INTEL_PENTIUM = 586,
        PROCESSOR_INTEL_PENTIUMII = 686,
        PROCESSOR_INTEL_IA64 = 2200,
        PROCESSOR_MIPS_R4000 = 4000,
        PROCESSOR_ALPHA_21064 = 21064,
        PROCESSOR_PPC_403 = 403,
        PROCESSOR_PPC_601 = 601,
        PROCESSOR_PPC_603 = 603,
        PROCESSOR_PPC_604 = 604,
        PROCESSOR_PPC_620 = 620,
        PROCESSOR_HITACHI_SH3 = 10003,
        PROCESSOR_HITACHI_SH3E = 10004,
        PROCESSOR_HITACHI_SH4 = 10005,
        PROCESSOR_MOTOROLA_821 = 821,
        PROCESSOR_SHx_SH3 = 103,
        PROCESSOR_SHx_SH4 = 104,
        PROCESSOR_STRONGARM = 2577,
        PROCESSOR_ARM720 = 1824,
        PROCESSOR_ARM820 = 2080,
        PROCESSOR_ARM920 = 2336,
        PROCESSOR_ARM_7TDMI = 70001
    }
}
