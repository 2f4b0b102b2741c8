using System;

/// <summary>
/// 封包編碼。送往伺服器與伺服器送來的內容都原樣通過，不加密也不解密
/// (ServerConnection 自己加上長度與封包類型的 Header，SwdServerService 的解碼是關閉的)
/// </summary>
public static class PacketCodec
{
	/// <summary>
	/// 把 src 的前 len 個位元組放進 dst，傳回寫入的長度
	/// </summary>
	public static int _Encode_ToServer(int len, byte[] src, byte[] dst)
	{
		Buffer.BlockCopy(src, 0, dst, 0, len);
		return len;
	}

	public static int _Decode_FromServer(int len, byte[] src, byte[] dst)
	{
		Buffer.BlockCopy(src, 0, dst, 0, len);
		return len;
	}
}
