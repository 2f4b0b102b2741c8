using System.Text;

/// <summary>
/// DBF 檔的編碼。檔案內容原樣以 UTF-8 讀出，不做解密
/// (C_ResourceControl.DBF_Encode 為 false，不會用到)
/// </summary>
public static class C_FileCodec
{
	public static string DecodeBytes(byte[] data)
	{
		return Encoding.UTF8.GetString(data);
	}
}
