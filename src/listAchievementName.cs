/*
 * Static lookup tables of Vietnamese labels: typeDic lists rank names by array index from 0, and
 * achiDic maps achievement ids 0 to 16 to their labels; indexes outside these ranges throw.
 */
using System.Collections.Generic;
using UnityEngine;

public class listAchievementType
{
	public static string[] typeDic = new string[]{"Chưa xếp hạng","Lính mới","Nghiệp dư","Chuyên nghiệp","Cao thủ","Đại cao thủ"};
}

public class listAchievementName
{
	public static Dictionary<int,string> achiDic = new Dictionary<int,string>(){
		{0,"số trận thắng"},
		{1,"số trận thua"},
		{2,"số trận hòa"},
		{3,"số trận tham gia"},
		{4,"Chặt 2"},
		{5,"Ăn gà"},
		{6,"Số thắng liêng"},
		{7,"Sập làng"},
		{8,"Ù K"},
		{9,"Thắng báo sâm"},
		{10,"Cướp chương"},
		{11,"Tới trắng"},
		{12,"Đút 3 bích"},
		{13,"Thắng 10 Át cụ"},
		{14,"Thắng sáp"},
		{15,"Sám chi cuối"},
		{16,"Ù tròn"}
	};
}
