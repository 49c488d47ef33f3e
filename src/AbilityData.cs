/// <summary>
/// Row of an ability table loaded by GameData.getAllData; Params keeps its JSON values as untyped
/// objects and CoolingTime is a double.
/// </summary>
public class AbilityData
{
///<Summary>
///ID
///</Summary>
public int ID{set;get;}
///<Summary>
///描
///</Summary>
public string Description{set;get;}
///<Summary>
///分类
///</Summary>
public int AbilityCategoryID{set;get;}
///<Summary>
///等级
///</Summary>
public int Level{set;get;}
///<Summary>
///CD(s)
///</Summary>
public double CoolingTime{set;get;}
///<Summary>
///参
///</Summary>
public object[] Params{set;get;}
}
