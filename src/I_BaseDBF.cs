/// <summary>
/// DBF 資料表的一列：以 GUID 為索引。
/// 讀表時 LitJson 先填好公開欄位，再用同一行 Json 呼叫 ParseJson 補上對映不到的欄位
/// </summary>
public interface I_BaseDBF
{
	int GetGUID();
	void ParseJson(string JsonString, I_BaseDBF Record);
}
