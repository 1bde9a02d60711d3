namespace Windows.Win32.Media.Multimedia;

[global::System.Runtime.InteropServices.Guid("00000003-0000-0010-8000-00AA00389B71")]
internal partial struct KSDATAFORMAT_SUBTYPE_IEEE_FLOAT
{
}
