/*
 * Picks random names from an XML resource. The static constructor loads the names asset once, on
 * first use of the class, and caches one node per name category; GenerateName then returns the
 * text of a random child of the node for the requested type. Clear drops every cached node.
 */
using UnityEngine;
using System;
using System.Xml;

public static class NameFactory
{
    private static XmlDocument _xmlNamesRaw;
    private static XmlNode _root;
    private static XmlNode _xmlHeroFirst;
    private static XmlNode _xmlHeroFirstFemale;
    private static XmlNode _xmlHeroLast;
    private static XmlNode _xmlBossMonster;
    private static XmlNode _xmlFinalBoss;

    static NameFactory()
    {
        // Load raw xml and get top node
        TextAsset namesAsset = (TextAsset)Resources.Load("data/xml/names");
        _xmlNamesRaw = new System.Xml.XmlDocument();
        _xmlNamesRaw.LoadXml(namesAsset.text);
        _root = _xmlNamesRaw.DocumentElement;
        _xmlHeroFirst = _root.SelectSingleNode("HEROFIRST");
        _xmlHeroFirstFemale = _root.SelectSingleNode("HEROFIRSTFEMALE");
        _xmlHeroLast = _root.SelectSingleNode("HEROLAST");
        _xmlBossMonster = _root.SelectSingleNode("BOSSMONSTER");
        _xmlFinalBoss = _root.SelectSingleNode("FINALBOSS");
    }

    public static string GenerateName(NameType type)
    {
        switch (type)
        {
            case NameType.HEROFIRST:
                // Random.Range with integer arguments excludes the upper bound, so the index runs
                // from 0 to Count - 1; a category with three entries yields index 0, 1 or 2.
                return _xmlHeroFirst.ChildNodes[UnityEngine.Random.Range(0, _xmlHeroFirst.ChildNodes.Count)].InnerText;
            case NameType.HEROFIRSTFEMALE:
                return _xmlHeroFirstFemale.ChildNodes[UnityEngine.Random.Range(0, _xmlHeroFirstFemale.ChildNodes.Count)].InnerText;
            case NameType.HEROLAST:
                return _xmlHeroLast.ChildNodes[UnityEngine.Random.Range(0, _xmlHeroLast.ChildNodes.Count)].InnerText;
            case NameType.BOSSMONSTER:
                return _xmlBossMonster.ChildNodes[UnityEngine.Random.Range(0, _xmlBossMonster.ChildNodes.Count)].InnerText;
            case NameType.FINALBOSS:
                return _xmlFinalBoss.ChildNodes[UnityEngine.Random.Range(0, _xmlFinalBoss.ChildNodes.Count)].InnerText; 
            default:
                // Types without a category here get the fixed string Other.
                return "Other";
        }
    }

    /// <summary>
    /// The static constructor does not run again after this, so the nodes are not reloaded.
    /// </summary>
    public static void Clear()
    {
        _xmlNamesRaw = null;
        _root = null;
        _xmlHeroFirst = null;
        _xmlHeroFirstFemale = null;
        _xmlHeroLast = null;
        _xmlBossMonster = null;
        _xmlFinalBoss = null;
    }

}
