/*
 * Loads the game's tables from CSV text assets at startup into public lists. ReadLines skips the
 * header row and hands each data row to a callback. Errors are logged, not thrown, so a bad file
 * can leave its list empty or partly filled. Level rows are dispatched on their Type column to
 * creators registered in the static constructor. After loading, the Steam check runs because
 * steamEnabed is always true, and it quits the application if Steam is not initialized or the game
 * is not listed.
 */
using TordeRel;
using CsvHelper;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using TargetType = TargetInfo.TargetType;

public class Configuration : SingletonInitializationBehaviour<Configuration>
{
  [Tooltip("There will be a mobile - demo - version")]
  public bool demoVersion;
  public string version;
  [SerializeField]
  private TextAsset levelConfigurationsFile;
  [SerializeField]
  private TextAsset vehicleConfigurationsFile;
  [SerializeField]
  private TextAsset tutorialStepConfigurationsFile;
  [SerializeField]
  private TextAsset iAPPackageConfigurationsFile;
  [SerializeField]
  private TextAsset otherCostsConfigurationFile;

  public bool pushwooshEnabled = true;

  public List<LevelConfiguration> levelConfigurations;
  public List<VehicleConfiguration> vehicleConfigurations;
  public List<TutorialStepConfiguration> tutorialStepConfigurations;
  public List<IAPPackageConfiguration> iAPPackageConfigurations;
  public List<OtherCostConfiguration> otherCostConfigurations;
  public string pushwooshAppCode;
  public string pushwooshGcmProjectNumber;

  public bool disableGamersNetwork;

    /// <summary>
    /// Always true, so the Steam check at the end of AwakeEx always runs.
    /// </summary>
    public bool steamEnabed
    {
        get { return true; }
    }

    private static Dictionary<TargetType, Func<CsvReader, LevelConfiguration>> levelConfigEntryCreators;

    public float safeAreaLeft;
    public float safeAreaRight;
    public float safeAreaBottom;
    public float safeAreaTop;

    [SerializeField]
    private bool simulateIosXInEditor = false;

    /// <summary>
    /// Always false here, whatever the serialized fields hold.
    /// </summary>
    public bool isIPhoneX
    {
        get { return false; }
    }

  protected override IEnumerable AwakeEx()
  {
    Debug.Log("Starting Application " + Application.productName + " " + this.version);

    yield return base.AwakeEx();

    // New lists replace whatever the serialized fields held, so rows are never appended to earlier
    // contents.
    this.levelConfigurations = new List<LevelConfiguration>();
    this.vehicleConfigurations = new List<VehicleConfiguration>();
    this.tutorialStepConfigurations = new List<TutorialStepConfiguration>();
    this.iAPPackageConfigurations = new List<IAPPackageConfiguration>();
    this.otherCostConfigurations = new List<OtherCostConfiguration>();

    Configuration.ReadLines(this.levelConfigurationsFile, csvReader => AddLevelConfiguration(this.levelConfigurations, csvReader));
    Configuration.ReadLines(this.vehicleConfigurationsFile, csvReader => this.vehicleConfigurations.Add(new VehicleConfiguration(csvReader)));
    PlatformHelper.GetPlatform();
    Configuration.ReadLines(this.tutorialStepConfigurationsFile, csvReader => this.tutorialStepConfigurations.Add(new TutorialStepConfiguration(csvReader)) );
    Configuration.ReadLines(this.otherCostsConfigurationFile, csvReader => this.otherCostConfigurations.Add(new OtherCostConfiguration(csvReader)));
    // Passed by ref to every IAPPackageConfiguration constructor starting at 1, so a value changed
    // while reading one row is what the next row sees.
    int iapPackageConfigurationIndex = 1;
    Configuration.ReadLines(this.iAPPackageConfigurationsFile,
      csvReader => this.iAPPackageConfigurations.Add(new IAPPackageConfiguration(csvReader, ref iapPackageConfigurationIndex))
    );

    if (this.steamEnabed)
    {
        if (SteamManager.Initialized)
        {
            if (!SteamManager.Instance.IsGameListedInSteamLib())
            {
                Debug.LogError("Steam client not running or game not listed in Steam library!");
                Application.Quit();
            }
        }
        else
        {
            Debug.LogError("Steam Manager not initialized!");
            Application.Quit();
        }
    }
  }

  public static void AddLevelConfiguration(List<LevelConfiguration> levelConfigurations, CsvReader csvReader)
  {
    LevelConfiguration levelConfigEntry = CreateAndAddLevelConfigEntry(csvReader);
    // Entries that are null or have an empty name are dropped.
    if (levelConfigEntry != null && !levelConfigEntry.name.Equals(string.Empty))
    {
      levelConfigurations.Add(levelConfigEntry);
    }
  }

  /// <summary>
  /// Creates the entry without adding it; the caller adds it. Returns null for an unknown type or
  /// an inactive level target.
  /// </summary>
  private static LevelConfiguration CreateAndAddLevelConfigEntry(CsvReader csvReader)
  {
    TargetType targetType;
    csvReader.SafeTryGetEnum("Type", out targetType);
    Func<CsvReader, LevelConfiguration> func;
    // Only LEVEL and STORY have creators; any other type is logged and yields null.
    if (!levelConfigEntryCreators.TryGetValue(targetType, out func))
    {
      Debug.Log("Invalid target type defined " + targetType);
      return null;
    }

    LevelConfiguration levelConfigEntry = func.Invoke(csvReader);
    // Only LevelTargetConfigEntry is filtered on isActive, so STORY entries are always kept.
    LevelTargetConfigEntry levelTargetConfigEntry = levelConfigEntry as LevelTargetConfigEntry;
    if (levelTargetConfigEntry != null && !levelTargetConfigEntry.isActive)
    {
      return null;
    }

    return levelConfigEntry;
  }

  /// <summary>
  /// Runs before the type is first used, so the creator table is ready before any AwakeEx reads
  /// level rows.
  /// </summary>
  static Configuration()
  {
    Dictionary<TargetType, Func<CsvReader, LevelConfiguration>> dictionary = new Dictionary<TargetType, Func<CsvReader, LevelConfiguration>>();
    dictionary.Add(TargetType.LEVEL, csvReader => new LevelTargetConfigEntry(csvReader));
    dictionary.Add(TargetType.STORY, csvReader => new StoryTargetConfigEntry(csvReader));
    levelConfigEntryCreators = dictionary;
  }

  /// <summary>
  /// Adds the asset's name to the error log; parse errors are already caught inside the byte
  /// overload.
  /// </summary>
  public static void ReadLines(TextAsset textAsset, Action<CsvReader> readLine)
  {
    try
    {
      Configuration.ReadLines(textAsset.bytes, readLine);
    }
    catch (Exception ex)
    {
      Debug.LogError("Could not load configuration from " + textAsset.name + "! Reason: " + ex);
    }
  }

  /// <summary>
  /// An exception thrown by readLine stops the rest of the file, and rows handled before it stay in
  /// their list.
  /// </summary>
  public static void ReadLines(byte[] bytes, Action<CsvReader> readLine)
  {
    try
    {
      using (MemoryStream memoryStream = new MemoryStream(bytes))
      {
        using (StreamReader bufferedReader = new StreamReader(memoryStream, Encoding.UTF8))
        {
          using (CsvReader csvReader = new CsvReader(bufferedReader))
          {
            // The first Read and ReadHeader use up the header row; each later Read moves to a data
            // row, and readLine must read its fields from the reader before returning.
            csvReader.Read();
            csvReader.ReadHeader();
            while (csvReader.Read())
            {
              readLine.Invoke(csvReader);
            }
          }
        }
      }
    }
    catch (Exception ex)
    {
      Debug.LogError("Could not load configuration! Reason: " + ex);
    }
  }
}
