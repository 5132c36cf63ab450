using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// One game file and one summary file per save slot under Application.persistentDataPath. The
/// game file runs GameManager's objects pass, then its connections pass, so that references read
/// back against objects that already exist.
/// </summary>
public static class SaveLoadManager
{
    const int SAVE_VERSION = 1;

    /// <summary>
    /// Log lines of the running save or load, written next to the slot's files when it ends.
    /// </summary>
    static StringBuilder _log = new StringBuilder();

    static string GetGamePath(int saveSlotIndex)
    {
        return Path.Combine(Application.persistentDataPath, "save" + saveSlotIndex + ".dat");
    }

    static string GetInfoPath(int saveSlotIndex)
    {
        return Path.Combine(Application.persistentDataPath, "save" + saveSlotIndex + ".info");
    }

    static string GetLogPath(int saveSlotIndex)
    {
        return Path.Combine(Application.persistentDataPath, "save" + saveSlotIndex + ".log");
    }

    public static void Log(string message)
    {
        _log.AppendLine(message);
    }

    /// <summary>
    /// Writes to a temporary file first, so a failed save never leaves a broken game behind.
    /// </summary>
    public static void SaveGame(int saveSlotIndex, GameSaveInfo info)
    {
        _log.Length = 0;
        Log("SaveGame: slot " + saveSlotIndex);

        Directory.CreateDirectory(Application.persistentDataPath);
        string path = GetGamePath(saveSlotIndex);
        string tempPath = path + ".tmp";
        using (BinaryWriter writer = new BinaryWriter(File.Open(tempPath, FileMode.Create)))
        {
            writer.Write(SAVE_VERSION);
            GameManager.Instance.SaveObjects(writer);
            GameManager.Instance.SaveConnections(writer);
        }
        if (File.Exists(path))
        {
            File.Delete(path);
        }
        File.Move(tempPath, path);

        SaveGameSaveInfo(saveSlotIndex, info);
        File.WriteAllText(GetLogPath(saveSlotIndex), _log.ToString());
    }

    /// <summary>
    /// Returns false when the slot holds no game of this version; nothing is changed then.
    /// </summary>
    public static bool LoadGame(int saveSlotIndex)
    {
        string path = GetGamePath(saveSlotIndex);
        if (!File.Exists(path))
        {
            return false;
        }

        _log.Length = 0;
        Log("LoadGame: slot " + saveSlotIndex);

        using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
        {
            if (reader.ReadInt32() != SAVE_VERSION)
            {
                Debug.LogWarning("Save " + path + " has another version and is ignored.");
                return false;
            }
            GameManager.Instance.LoadObjects(reader);
            GameManager.Instance.LoadConnections(reader);
        }

        File.WriteAllText(GetLogPath(saveSlotIndex), _log.ToString());
        return true;
    }

    /// <summary>
    /// Removes the game of the slot but keeps its summary, which the game-over screen shows.
    /// </summary>
    public static void DeleteGame(int saveSlotIndex)
    {
        string path = GetGamePath(saveSlotIndex);
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    public static void SaveGameSaveInfo(int saveSlotIndex, GameSaveInfo info)
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        using (BinaryWriter writer = new BinaryWriter(File.Open(GetInfoPath(saveSlotIndex), FileMode.Create)))
        {
            writer.Write((byte)info.PlayerRigIndices.Length);
            for (int i = 0; i < info.PlayerRigIndices.Length; i++)
            {
                writer.Write(info.PlayerRigIndices[i]);
            }
            writer.Write((byte)info.PlayerRigColors.Length);
            for (int i = 0; i < info.PlayerRigColors.Length; i++)
            {
                Write(writer, info.PlayerRigColors[i], true);
            }
            writer.Write(info.TotalYears);
            writer.Write(info.CurrentGeneration);
            writer.Write(info.TotalFame);
            writer.Write(info.TotalMoney);
            writer.Write(info.TotalKills);
            writer.Write(info.TotalBuilt);
            writer.Write(info.TotalQuests);
        }
    }

    /// <summary>
    /// An empty slot gives an empty summary: no rig and all totals 0.
    /// </summary>
    public static GameSaveInfo LoadGameSaveInfo(int saveSlotIndex)
    {
        GameSaveInfo info = new GameSaveInfo();
        string path = GetInfoPath(saveSlotIndex);
        if (!File.Exists(path))
        {
            info.PlayerRigIndices = new sbyte[0];
            info.PlayerRigColors = new Color32[0];
            return info;
        }

        using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
        {
            info.PlayerRigIndices = new sbyte[reader.ReadByte()];
            for (int i = 0; i < info.PlayerRigIndices.Length; i++)
            {
                info.PlayerRigIndices[i] = reader.ReadSByte();
            }
            info.PlayerRigColors = new Color32[reader.ReadByte()];
            for (int i = 0; i < info.PlayerRigColors.Length; i++)
            {
                info.PlayerRigColors[i] = ReadColor32(reader, true);
            }
            info.TotalYears = reader.ReadInt32();
            info.CurrentGeneration = reader.ReadInt32();
            info.TotalFame = reader.ReadInt32();
            info.TotalMoney = reader.ReadInt32();
            info.TotalKills = reader.ReadInt32();
            info.TotalBuilt = reader.ReadInt32();
            info.TotalQuests = reader.ReadInt32();
        }
        return info;
    }

    /// <summary>
    /// Without alpha only r, g and b are written, and reading gives an opaque colour.
    /// </summary>
    public static void Write(BinaryWriter writer, Color32 color, bool includeAlpha)
    {
        writer.Write(color.r);
        writer.Write(color.g);
        writer.Write(color.b);
        if (includeAlpha)
        {
            writer.Write(color.a);
        }
    }

    public static Color32 ReadColor32(BinaryReader reader, bool includeAlpha)
    {
        byte r = reader.ReadByte();
        byte g = reader.ReadByte();
        byte b = reader.ReadByte();
        byte a = includeAlpha ? reader.ReadByte() : (byte)255;
        return new Color32(r, g, b, a);
    }
}
