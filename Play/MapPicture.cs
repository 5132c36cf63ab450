/*
 * Describe walks a grid around the main camera, rows from the highest y down and columns from the
 * lowest x up. For each cell it asks NodeAt for the node under that point and Code for a
 * three-character label of the node's type. Codes and occupied cells are gathered during the walk
 * and printed after the grid, then the player's position. Each call starts a fresh legend, so a
 * code holds only within one picture.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// The map part of the text picture: the cells the camera sees, each with its node and whether
/// characters stand on it, then the characters cell by cell.
/// </summary>
public static class MapPicture
{
    const int MaxHalfWidth = 12;
    const int MaxHalfHeight = 7;

    public static string Describe()
    {
        StringBuilder sb = new StringBuilder();
        GameManager manager = GameManager.Instance;
        WorldBase world = manager == null ? null : manager.World;
        if (world == null)
        {
            sb.Append("Map: no world\n");
            return sb.ToString();
        }
        Camera camera = Camera.main;
        Vector3 centre = camera == null ? Vector3.zero : camera.transform.position;
        float size = camera == null ? 5f : camera.orthographicSize;
        // Mathf.RoundToInt sends halves to the even integer, so a camera at x 2.5 centres on
        // column 2 and one at 3.5 on column 4.
        int cx = Mathf.RoundToInt(centre.x);
        int cy = Mathf.RoundToInt(centre.y);
        // Half the width is the orthographic size times the aspect ratio, at most 12: size 5 on a
        // 1920 by 1080 screen gives 5 * 1920 / 1080, about 8.9, so 8 cells each side and 17
        // columns.
        int halfWidth = Mathf.Min(MaxHalfWidth, Mathf.FloorToInt(size * Screen.width / Screen.height));
        int halfHeight = Mathf.Min(MaxHalfHeight, Mathf.FloorToInt(size));
        Character player = manager.Player;

        sb.Append("Map x ").Append(cx - halfWidth).Append("..").Append(cx + halfWidth)
          .Append(", y ").Append(cy + halfHeight).Append("..").Append(cy - halfHeight)
          .Append(" (camera at ").Append(Format(centre.x)).Append(", ").Append(Format(centre.y))
          .Append("; ~~ clouded, @ player, * others)\n");
        SortedDictionary<string, string> legend = new SortedDictionary<string, string>();
        List<string> occupants = new List<string>();

        sb.Append("     ");
        for (int x = cx - halfWidth; x <= cx + halfWidth; x++) sb.Append(x.ToString().PadLeft(4)).Append(' ');
        sb.Append('\n');
        for (int y = cy + halfHeight; y >= cy - halfHeight; y--)
        {
            sb.Append(y.ToString().PadLeft(4)).Append(' ');
            for (int x = cx - halfWidth; x <= cx + halfWidth; x++)
            {
                Vector3 p = new Vector3(x, y, 0f);
                WorldArea area;
                // NodeAt sets area whenever it returns a node, so the cloud check below never
                // meets a null area.
                Node node = NodeAt(world, p, out area);
                if (node == null)
                {
                    sb.Append("   . ");
                    continue;
                }
                // A clouded cell hides both its node type and its characters, which are also left
                // out of the Characters list.
                if (area.Clouds != null && !area.Clouds.IsOpen(p))
                {
                    sb.Append("  ~~ ");
                    continue;
                }
                string typeName = node.type.ToString();
                string code = Code(typeName, legend);
                char mark = ' ';
                if (node.Characters != null && node.Characters.Count > 0)
                {
                    mark = '*';
                    List<string> names = new List<string>();
                    foreach (Character c in node.Characters)
                    {
                        if (c == null) continue;
                        // The player's mark wins over other characters on the cell. Null entries
                        // are skipped, but a cell whose list holds only nulls still shows *.
                        if (c == player) mark = '@';
                        names.Add(c == player ? c.name + " (player)" : c.name);
                    }
                    occupants.Add("  (" + x + ", " + y + ") " + typeName + ": " + string.Join(", ", names));
                }
                sb.Append(' ').Append(code).Append(mark);
            }
            sb.Append('\n');
        }
        if (legend.Count > 0)
        {
            sb.Append("Legend:");
            foreach (KeyValuePair<string, string> pair in legend) sb.Append(' ').Append(pair.Key).Append('=').Append(pair.Value);
            sb.Append('\n');
        }
        if (occupants.Count > 0)
        {
            sb.Append("Characters:\n");
            foreach (string o in occupants) sb.Append(o).Append('\n');
        }
        if (player != null && player.HostNode != null)
        {
            Vector3 pp = player.HostNode.transform.position;
            sb.Append("Player ").Append(player.name).Append(" at (").Append(Format(pp.x)).Append(", ").Append(Format(pp.y))
              .Append(") on ").Append(player.HostNode.type).Append('\n');
        }
        return sb.ToString();
    }

    /// <summary>The node of the area whose grid holds the world position.</summary>
    static Node NodeAt(WorldBase world, Vector3 position, out WorldArea area)
    {
        area = null;
        if (world.WorldAreas == null) return null;
        // Areas are tried in list order and the first with a node at the point wins, so where
        // areas overlap the earlier one is shown.
        foreach (WorldArea a in world.WorldAreas)
        {
            if (a == null) continue;
            Node node = a.GetNodeAt(position);
            if (node != null)
            {
                area = a;
                return node;
            }
        }
        return null;
    }

    /// <summary>Three letters of the type name, made unique among the codes already shown.</summary>
    static string Code(string typeName, SortedDictionary<string, string> legend)
    {
        foreach (KeyValuePair<string, string> pair in legend)
            if (pair.Value == typeName) return pair.Key;
        // Short names are padded to three characters so every cell keeps its width. On a clash the
        // code becomes the first two letters plus a counter, cut to fit three characters: Grass
        // takes Gra, then Gravel gets Gr1, and from 10 on one letter stays, as G10.
        string code = typeName.Length >= 3 ? typeName.Substring(0, 3) : typeName.PadRight(3);
        for (int i = 1; legend.ContainsKey(code) && i < 100; i++)
            code = typeName.Substring(0, System.Math.Min(2, typeName.Length)).PadRight(2).Substring(0, 3 - i.ToString().Length) + i;
        legend[code] = typeName;
        return code;
    }

    static string Format(float f) { return f.ToString("0.#", CultureInfo.InvariantCulture); }
}
