/*
 * Converts Traditional Chinese text to Simplified one character at a time. TRADITIONAL and
 * SIMPLIFIED are parallel strings, and the first call turns them into a lookup table. Characters
 * with no entry are copied unchanged.
 */
using System.Collections.Generic;
using System.Text;

/// <summary>
/// 繁體轉簡體: 以常用字對照表逐字轉換，表中沒有的字原樣保留。
/// </summary>
public static class ChineseConvertor
{
	// Traditional characters and their Simplified forms, position by position.
	private const string TRADITIONAL =
		"這個們來時會說對為與國學經過動員電發開關門問間題頭實現無見點體讓東車長書錢銀幣軍"
		+ "營戰鬥擊敵獎勵購買賣價設選單確認閉隊傳陣據樓層級鑽礦場戲遊樂幫務驗證帳號碼錄網絡"
		+ "連線斷備鐘計數資訊郵禮獲領結繼續復歸還壞損傷殺滅護衛術師騎劍龍鳥馬風雲氣飛機進廣"
		+ "園藝圖館區標準隨變換轉應該種類歡請後錯誤載強階寶鑰聯創勝敗榮譽紀條餘總記憶儲兌覽"
		+ "顯隱獨島塊衝彈齊報紅綠藍黃顏聲靈幾萬億兩麼嗎沒從給讀寫聽興擁滿額費將舊註冊參離啟"
		+ "適當專業團組織雙盡憑運維縮範圍殘爭祕義嶼頁訂閱優產築裝飾訓練醫鐵競傭僱獸寵觀訪鄰"
		+ "剎禦補鬆緊處帶導覺夢戀愛親邊際陸艦稱謝讚驚歲歷檔僅剛鬧熱勢態響識誰麗豐盤貨財負頻"
		+ "訴廳鎮莊廟屬猶獵槍砲藥療癒狀況觸約則規權驅趕隻雞魚蟲貓龜鷹鳳輕贏輸賽積獻贈議論語"
		+ "詞譯簡";
	/// <summary>
	/// Must match TRADITIONAL in length and order, because index i of each string forms one pair.
	/// </summary>
	private const string SIMPLIFIED =
		"这个们来时会说对为与国学经过动员电发开关门问间题头实现无见点体让东车长书钱银币军"
		+ "营战斗击敌奖励购买卖价设选单确认闭队传阵据楼层级钻矿场戏游乐帮务验证帐号码录网络"
		+ "连线断备钟计数资讯邮礼获领结继续复归还坏损伤杀灭护卫术师骑剑龙鸟马风云气飞机进广"
		+ "园艺图馆区标准随变换转应该种类欢请后错误载强阶宝钥联创胜败荣誉纪条余总记忆储兑览"
		+ "显隐独岛块冲弹齐报红绿蓝黄颜声灵几万亿两么吗没从给读写听兴拥满额费将旧注册参离启"
		+ "适当专业团组织双尽凭运维缩范围残争秘义屿页订阅优产筑装饰训练医铁竞佣雇兽宠观访邻"
		+ "刹御补松紧处带导觉梦恋爱亲边际陆舰称谢赞惊岁历档仅刚闹热势态响识谁丽丰盘货财负频"
		+ "诉厅镇庄庙属犹猎枪炮药疗愈状况触约则规权驱赶只鸡鱼虫猫龟鹰凤轻赢输赛积献赠议论语"
		+ "词译简";

	/// <summary>
	/// Null until the first non-empty conversion builds it.
	/// </summary>
	private static Dictionary<char, char> s_Table;

	/// <summary>
	/// 繁體中文轉為簡體中文 (null 或空字串原樣回傳)
	/// </summary>
	public static string TCtoSC(string text)
	{
		if (string.IsNullOrEmpty(text))
			return text;

		if (s_Table == null)
		{
			Dictionary<char, char> table = new Dictionary<char, char>(TRADITIONAL.Length);
			for (int i = 0; i < TRADITIONAL.Length; i++)
			{
				// If a Traditional character appeared twice, the later pair would win.
				table[TRADITIONAL[i]] = SIMPLIFIED[i];
			}
			// The table is assigned only after it is filled, so a lookup never sees a half-built
			// table.
			s_Table = table;
		}

		StringBuilder builder = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; i++)
		{
			char c;
			// A character missing from the table passes through as is, so "ABC" returns "ABC".
			builder.Append(s_Table.TryGetValue(text[i], out c) ? c : text[i]);
		}
		return builder.ToString();
	}
}
