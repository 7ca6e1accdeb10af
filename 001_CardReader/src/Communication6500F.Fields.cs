using System;
using System.Windows.Forms;

namespace CardReader
{
    public partial class Communication6500F : Form
    {
        /// <summary>
        /// Field order and types mirror the Windows SYSTEM_INFO layout, so reordering or resizing
        /// any field misaligns every later field once the struct is filled by native code.
        /// </summary>
        internal struct SYSTEM_INFO
        {
            #region Fields
            public ushort wProcessorArchitecture; /// CPU 아키텍처(X86=0, MIPS=1, Alpha=2, PPC=3, ARM=5, Other=0xffff)
            public ushort wReserved; /// 예약 영역
            public uint dwPageSize;	  /// 메모리 페이지 크기와 페이지 보호 및 커밋에 사용되는 페이지 입도.
            public IntPtr lpMinimumApplicationAddress; /// 응용 프로그램이나 dll에서 액세스 할 수 있는 가장 낮은 메모리 주소에 대한 포인터.
            public IntPtr lpMaximumApplicationAddress; /// 응용 프로그램 또는 dll에서 액세스할 수 있는 가장 높은 메모리 주소에 대 한 포인터 입니다. 
            /// <summary>
            /// UIntPtr keeps this mask pointer-sized, so it is 4 bytes in a 32-bit process and 8
            /// bytes in a 64-bit one.
            /// </summary>
            public UIntPtr dwActiveProcessorMask; /// 프로세서 마스크를, 시스템 구성의, 
            public uint dwNumberOfProcessors; ///  프로세서의 수
            public uint dwProcessorType; /// 프로세서 유형 PROCESSOR_INTEL_386 PROCESSOR_INTEL_486 PROCESSOR_INTEL_PENTIUM PROCESSOR_MIPS_R4000 PROCESSOR_ALPHA_21064
            public uint dwAllocationGranularity; /// 가상 메모리를 할당할 수 있는 시작 주소의 입도.
            public ushort wProcessorLevel; /// 프로세서, 시스템에서 사용되는 아키텍처의 수준.
            public ushort wProcessorRevision; /// 프로세서 아키텍처. 프로세서 레벨을 기반으로 된 값이 수정.
            #endregion
        }
        private delegate void SaveDelegate();
    }
}
