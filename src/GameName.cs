/*
 * Maps internal game codes to Vietnamese display titles in one static dictionary; the indexer
 * throws KeyNotFoundException for any unlisted code.
 */
using System.Collections.Generic;

public class GameName
{
	public static Dictionary<string, string> gameDictionary = new Dictionary<string, string>{
		{"TLMNDL","TIẾN LÊN"},
		{"TLMNDL_SOLO","TIẾN LÊN SOLO"},
		{"SAM","SÂM"},
		{"SAM_SOLO","SÂM SOLO"},
		{"PHOM","PHỎM"},
		{"PHOM_SOLO","PHỎM SOLO"},
		{"BACAY","BA CÂY"},
		{"BACAY_GA","BA CÂY GÀ"},
		{"LIENG","LIÊNG"},
		{"MAUBINH","MẬU BINH"},
		{"XOCDIA","XÓC ĐĨA"},
		{"BAUCUA","BẦU CUA"},
		{"SLOT","SLOT"}
	};
}
