namespace SyreLio.Core.Base.Parameters
{
    public enum DriverErrorMask : uint
    {
        MaskDriveMF1 = 1,
        MaskDriveMF2 = 2,
        MaskDriveMF4 = 4,
        MaskDriveMF8 = 8,
        MaskDriveMF16 = 16,
        MaskDriveMF32 = 32,
        MaskDriveMF64 = 64,
        MaskDriveMF128 = 128,
        MaskDriveMF256 = 256,
        MaskDriveMF512 = 512,
        MaskDriveMF1024 = 1024,
        MaskDriveMF2048 = 2048,
        MaskDriveMF12288 = 12288,
        MaskDriveMF20480 = 20480,
        MaskDriveMF28672 = 28672,
        MaskDriveMF45056 = 45056,
        MaskDriveMF53248 = 53248,
        MaskDriveMF61440 = 61440,
        MaskDriveMF2097152 = 2097152,
        MaskDriveMF4194304 = 4194304,
        MaskDriveMF8388608 = 8388608,
        MaskDriveMF16777216 = 16777216,
        MaskDriveMF536870912 = 536870912,
    }
}
