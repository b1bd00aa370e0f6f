/*
 * Lazily created singleton that holds the game's tuning values, read once from the XML text asset
 * named settings in Resources on the first access to Instance.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using UnityEngine;

public class BMF_Settings
{
    public GameSettings m_settings;
    public static BMF_Settings m_instance;

    public static BMF_Settings Instance
    {
        get
        {
            if(m_instance == null)
            {
                m_instance = new BMF_Settings();
                m_instance.Load();
                m_instance.Save();
            }

            return m_instance;
        }
    }

    private void Save()
    {
    }

    private void Load()
    {
        var asset = Resources.Load<TextAsset>("settings").text;
        if (asset != string.Empty)
        {
            // XmlSerializer reads from a stream here, so the text is encoded into UTF-8 bytes in
            // memory.
            var stream = new MemoryStream(Encoding.UTF8.GetBytes(asset));

            var xmlSerializer = new XmlSerializer(typeof(GameSettings));
            var gameSettings = xmlSerializer.Deserialize(stream) as GameSettings;
            // A result that is not a GameSettings leaves m_settings as it was.
            if (gameSettings != null)
            {
                m_settings = gameSettings;
            } 

            Debug.Log("spark score: " + m_settings.m_SparkScore);
        }
    }

    /// <summary>
    /// Field initializers act as defaults, because XmlSerializer keeps them for any element missing
    /// from the XML. Other fields map to elements named exactly as the fields.
    /// </summary>
    [System.Serializable]
	public class GameSettings
	{    
        public bool m_ScoreOnlyOnCycleComplete = false;

        public float m_SparkScore = 500f;
        public float m_FireScore = 1000f;
        public float m_LevelResetTotalTime = 2f;

        public float[] m_TapTimeWarningPcts = new float[]{0.9f,0.7f,0.5f};
        public float m_MaxTapTime = 2f;
        public float m_MinTapTime = 0.5f;

        public int m_WarningFlashes = 3;
        public float m_TimePerWarningFlash = 0.75f;
        public float m_AdditonalMultiplier = 10f;

        /// <summary>
        /// These two elements are named without the m_ prefix in the XML.
        /// </summary>
        [XmlElement("SecondChanceFrequency")]
        public int m_SecondChanceFrequency = 5;
        [XmlElement("SecondChanceAmount")]
        public int m_SecondChanceAmount = 1;
	}

}
