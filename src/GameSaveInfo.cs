using UnityEngine;

/// <summary>
/// Summary of a save slot: the last hero's look and the totals of the whole bloodline.
/// </summary>
public class GameSaveInfo
{
    public sbyte[] PlayerRigIndices;
    public Color32[] PlayerRigColors;
    public int TotalYears;
    public int CurrentGeneration;
    public int TotalFame;
    public int TotalMoney;
    public int TotalKills;
    public int TotalBuilt;
    public int TotalQuests;
}
