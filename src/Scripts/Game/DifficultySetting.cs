/*
 * Turns a difficulty preset into the numbers gameplay uses. A DifficultyPreset stores one small
 * integer index per option. CreateDifficulty looks each index up in the matching array of the
 * DifficultySettings asset to fill a DifficultySetting. That object's Adjust methods then scale
 * XP, treasure quality and resources. Presets are loaded from resources once and cached, and
 * ReadXml restores defaults for fields absent from older saves.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.ComponentModel;
using UnityEngine;

public class DifficultyPreset : ScriptableObject, IXmlSerializable
{
    public static DifficultyPreset[] GetPresets()
    {
        // Loaded on the first call and cached in s_settings for later calls.
        if (null == s_settings)
        {
            s_settings = Array.ConvertAll(
                Resources.LoadAll("DifficultySettings/Presets", typeof(DifficultyPreset)),
                delegate(UnityEngine.Object o) { return o as DifficultyPreset; });
        }

        return s_settings;
    }

    public static DifficultyPreset GetDefaultPreset()
    {
        // Returns null when no preset is named "Normal".
        return Array.Find(GetPresets(), delegate(DifficultyPreset s) { return s.Name == "Normal"; });
    }

    public string Name = "Custom";
    public string Description = "Custom Game";
    /// <summary>
    /// Each int from here on is an index into the same-named array of DifficultySettings, not the
    /// value itself; for example, XpRate = 2 selects XpRates[2].
    /// </summary>
    public int StartingResources = 3;
    public int DungeonDistanceFactor = 2;
    public int MonsterLevelScale = 2;
    public int MonsterScale = 2;
    public int XpRate = 2;

    /// <summary>
    /// These version numbers match the checks in ReadXml. A new versioned field needs both an
    /// attribute here and a reset branch there.
    /// </summary>
    [SaveLoadVersion(24)]
    public int StartingHeroQuality = 2;

    [SaveLoadVersion(24)]
    public int HeroQuality = 2;

    public int ItemQuality = 1;

    [SaveLoadVersion(22)]
    public int GoldRate = 2;
    [SaveLoadVersion(22)]
    public int CrystalRate = 2;
    [SaveLoadVersion(26)]
    public int MonsterQuantity = 3;

    public DifficultyPreset Clone()
    {
        // Every field is copied one by one, so a new field must be added here as well.
        DifficultyPreset p = ScriptableObject.CreateInstance<DifficultyPreset>();
        p.Name = Name;
        p.Description = Description;
        p.StartingResources = StartingResources;
        p.DungeonDistanceFactor = DungeonDistanceFactor;
        p.MonsterLevelScale = MonsterLevelScale;
        p.MonsterScale = MonsterScale;
        p.XpRate = XpRate;
        p.ItemQuality = ItemQuality;
        p.GoldRate = GoldRate;
        p.CrystalRate = CrystalRate;
        p.HeroQuality = HeroQuality;
        p.StartingHeroQuality = StartingHeroQuality;
        p.MonsterQuantity = MonsterQuantity;

        return p;
    }

    public DifficultySetting CreateDifficulty()
    {
        // A missing asset leaves settings null, so the first lookup throws. An index past an
        // array's length throws IndexOutOfRangeException.
        DifficultySettings settings = Resources.Load("DifficultySettings/DifficultyPresets", typeof(DifficultySettings)) as DifficultySettings;
        // MonsterLevelScale selects one MonsterLevelScaleSetting whose four values are copied
        // together, and MonsterScale does the same for its two scale values.
        return new DifficultySetting()
        {
            StartingResources = settings.StartingResources[StartingResources],
            XpRate = settings.XpRates[XpRate],
            ItemQuality = settings.ItemQualities[ItemQuality],
            GoldRate = settings.GoldRates[GoldRate],
            CrystalRate = settings.CrystalRates[CrystalRate],
            StartingHeroQuality = settings.StartingHeroQuality[StartingHeroQuality],
            HeroQuality = settings.HeroQuality[HeroQuality],
            DungeonDistanceFactor = settings.DungeonDistanceFactors[DungeonDistanceFactor],
            MonsterScaleBaseLevel = settings.MonsterLevelScaleSettings[MonsterLevelScale].MonsterScaleBaseLevel,
            MonsterAttrScaleBaseLevel = settings.MonsterLevelScaleSettings[MonsterLevelScale].MonsterAttrScaleBaseLevel,
            MonsterLevelStatsScale = settings.MonsterLevelScaleSettings[MonsterLevelScale].MonsterLevelStatsScale,
            MonsterLevelAttrScale = settings.MonsterLevelScaleSettings[MonsterLevelScale].MonsterLevelAttrScale,
            MonsterAttrScale = settings.MonsterScaleSettings[MonsterScale].MonsterAttrScale,
            MonsterStatsScale = settings.MonsterScaleSettings[MonsterScale].MonsterStatsScale,
            MonsterQuantityAdjustment = settings.MonsterQuantitySettings[MonsterQuantity]
        };
    }

    public System.Xml.Schema.XmlSchema GetSchema() { return null; }

    public virtual void ReadXml(XmlReader reader)
    {
        Serialize.ReadObject(reader, typeof(DifficultyPreset), this);
        // Fields added in save versions 22, 24 and 26 are reset to their field defaults when an
        // older file loads, replacing whatever ReadObject left in them.
        if (SaveLoadXml.CurrentLoadingVersion < 22)
        {
            GoldRate = 2;
            CrystalRate = 2;
        }

        if (SaveLoadXml.CurrentLoadingVersion < 24)
        {
            StartingHeroQuality = 2;
            HeroQuality = 2;
        }
        if (SaveLoadXml.CurrentLoadingVersion < 26)
        {
            MonsterQuantity = 3;
        }

    }

    public virtual void WriteXml(XmlWriter writer)
    {
        Serialize.WriteObject(writer, typeof(DifficultyPreset), this);
    }

    private static DifficultyPreset[] s_settings;
}

public class DifficultySetting
{
    /// <summary>
    /// CreateDifficulty fills every field below except these two strings.
    /// </summary>
    public string DisplayName;
    public string Description;
    public TownResources StartingResources;

    public int DungeonDistanceFactor = 3;

    public HeroQuality StartingHeroQuality = global::HeroQuality.Normal;
    public HeroQuality HeroQuality = global::HeroQuality.Normal;

    public int MonsterScaleBaseLevel = 8;
    public float MonsterLevelStatsScale = 0.03f;
    public float MonsterStatsScale = 1f;
    public int MonsterAttrScaleBaseLevel = 8;
    public float MonsterLevelAttrScale = 0.02f;
    public float MonsterAttrScale = 1f;
    public float MonsterQuantityAdjustment = 1f;

    /// <summary>
    /// Percentages, where 100 leaves amounts unchanged.
    /// </summary>
    public int XpRate = 100;

    public float ItemQuality = 1f;

    public int GoldRate = 100;
    public int CrystalRate = 100;

    /// <summary>
    /// Integer math truncates: 37 xp at XpRate 150 gives 5550 / 100 = 55.
    /// </summary>
    public int AdjustXp(int xp)
    {
        return (xp * XpRate) / 100;
    }

    public float AdjustTreasure(float magicQuality)
    {
        return magicQuality * ItemQuality;
    }

    /// <summary>
    /// Builds a new TownResources with only Crystal and Gold set from scaled values; any other
    /// members keep their defaults.
    /// </summary>
    public TownResources AdjustResources(TownResources resources)
    {
        return new TownResources()
        {
            Crystal = (resources.Crystal * CrystalRate) / 100,
            Gold = (resources.Gold * GoldRate) / 100
        };
    }
}

[Serializable]
public class MonsterLevelScaleSetting
{
    /// <summary>
    /// Grouped so that one preset index selects the base level and per-level rates for both stats
    /// and attributes together.
    /// </summary>
    public int MonsterScaleBaseLevel = 8;
    public float MonsterLevelStatsScale = 0.03f;

    public int MonsterAttrScaleBaseLevel = 8;
    public float MonsterLevelAttrScale = 0.02f;
}

[Serializable]
public class MonsterScaleSetting
{
    public float MonsterStatsScale = 1f;
    public float MonsterAttrScale = 1f;
}

public class DifficultySettings : ScriptableObject
{
    /// <summary>
    /// Each value array pairs with the names array after it, and a preset field is an index into
    /// the value array.
    /// </summary>
    public TownResources[] StartingResources;
    public string[] StartingResourceName;

    public HeroQuality[] StartingHeroQuality;
    public string[] StartingHeroQualityNames;

    public HeroQuality[] HeroQuality;
    public string[] HeroQualityNames;

    public int[] DungeonDistanceFactors;
    public string[] DungeonDistanceFactorNames;

    public MonsterLevelScaleSetting[] MonsterLevelScaleSettings;
    public string[] MonsterLevelScaleSettingNames;

    public MonsterScaleSetting[] MonsterScaleSettings;
    public string[] MonsterScaleSettingNames;

    public float[] MonsterQuantitySettings;
    public string[] MonsterQuantitySettingNames;

    public int[] XpRates;
    public string[] XpRateNames;

    public float[] ItemQualities;
    public string[] ItemQualityNames;

    public int[] GoldRates;
    public string[] GoldRateNames;

    public int[] CrystalRates;
    public string[] CrystalRateNames;
}
