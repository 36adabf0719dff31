/*
 * Reads level definitions from Unity Resources text assets and copies their XML values into the
 * shared static InitGamePlay.levelConf object. GetFileAsset and GetFileContent fetch a resource by
 * path, logging and swallowing any exception. GetLevel takes an asset, parses it with XmlDocument,
 * and walks the child elements of each "Game" element, writing one levelConf field per recognized
 * tag. Because every value lands in that one shared object, a later GetLevel call overwrites only
 * the fields its XML supplies and leaves the rest as earlier calls set them.
 */
using UnityEngine;
using System.Xml;
using System;
using cookiestar.models;

namespace cookiestar
{
    public class MapParser
    {

        public MapParser()
        {

        }

        /// <summary>
        /// Resources.Load returns null for a missing path, so a missing asset yields null without
        /// reaching the catch; a resource that is not a TextAsset fails the cast, is logged, and
        /// also yields null.
        /// </summary>
        public static TextAsset GetFileAsset(string fileName)
        {
            Debug.Log("GetFileAsset");
            try
            {
                return (TextAsset)Resources.Load(fileName);
            } catch (Exception e)
            {
                Debug.Log("Errors In GetFileAsset");
                Debug.Log(e.Message);
            }
            return null;
        }
        /// <summary>
        /// A missing resource leaves fileContent null, so reading .text throws, and the catch turns
        /// that into string.Empty; callers cannot tell a missing file from an empty one.
        /// </summary>
        public static string GetFileContent(string fileName)
        {
            Debug.Log("GetFileContent");
            try
            {
                TextAsset fileContent = (TextAsset)Resources.Load(fileName);
                return fileContent.text;
            }
            catch (Exception e)
            {
                Debug.Log("Errors In GetFileContent");
                Debug.Log(e.Message);
            }
            return string.Empty;
        }
        /// <summary>
        /// Nothing here is caught: a null asset, malformed XML (XmlException) or a non-numeric
        /// value passed to int.Parse (FormatException) propagates to the caller, possibly after
        /// some levelConf fields were already written.
        /// </summary>
        public static void GetLevel(TextAsset gameAsset)
        {
            XmlDocument configXml = new XmlDocument();
            // With no resolver, the parser does not fetch external DTDs or entities referenced by
            // the XML.
            configXml.XmlResolver = null;
            configXml.LoadXml(gameAsset.text);
            // GetElementsByTagName matches "Game" elements at any depth; if there are several,
            // they are applied in document order and later ones overwrite earlier values.
            XmlNodeList levelList = configXml.GetElementsByTagName("Game");
            foreach (XmlNode levelInfo in levelList)
            {
                // Only direct children are examined, matched by exact, case-sensitive element
                // name; unknown names are ignored.
                XmlNodeList levelItems = levelInfo.ChildNodes;
                foreach (XmlNode levelItem in levelItems)
                {
                    //----------------------Info Game
                    if (levelItem.Name == "Mode")
                    {
                        // The mode string fixes target and gameType, e.g. PUZZLE gives
                        // COLLECT_TYPE with MOVE, while the other three modes use TIME; an
                        // unrecognized mode is stored but leaves the previous target and gameType
                        // unchanged.
                        InitGamePlay.levelConf.gameMode = levelItem.InnerText;
                        if (InitGamePlay.levelConf.gameMode.Equals(Level.ACTION))
                        {
                            InitGamePlay.levelConf.target = Level.HIGH_SCORE;
                            InitGamePlay.levelConf.gameType = Level.TIME;
                        }
                        else if (InitGamePlay.levelConf.gameMode.Equals(Level.CHALLENGE))
                        {
                            InitGamePlay.levelConf.target = Level.BEST_CATCH;
                            InitGamePlay.levelConf.gameType = Level.TIME;
                        }
                        else if (InitGamePlay.levelConf.gameMode.Equals(Level.PUZZLE))
                        {
                            InitGamePlay.levelConf.target = Level.COLLECT_TYPE;
                            InitGamePlay.levelConf.gameType = Level.MOVE;
                        }
                        else if (InitGamePlay.levelConf.gameMode.Equals(Level.ARCADE))
                        {
                            InitGamePlay.levelConf.target = Level.STAR_COOKIE;
                            InitGamePlay.levelConf.gameType = Level.TIME;
                        }

                    }
                    if (levelItem.Name == "Level")
                    {

                        // Level, Type and Star1 to Star3 have no blank check, so empty text throws
                        // FormatException; Time, Move, Star, CollectType and CollectTarget are
                        // skipped when blank and keep their prior values.
                        InitGamePlay.levelConf.level = int.Parse(levelItem.InnerText.Trim());
                    }
                    if (levelItem.Name == "Time" && levelItem.InnerText.Trim() != string.Empty)
                    {
                        InitGamePlay.levelConf.time = int.Parse(levelItem.InnerText.Trim());
                    }

                    if (levelItem.Name == "Move" && levelItem.InnerText.Trim() != string.Empty)
                    {
                        InitGamePlay.levelConf.move = int.Parse(levelItem.InnerText.Trim());
                    }
                    if (levelItem.Name == "Type")
                    {
                        InitGamePlay.levelConf.typeCakeNumber = int.Parse(levelItem.InnerText.Trim());
                    }
                    if (levelItem.Name == "Star" && levelItem.InnerText.Trim() != string.Empty)
                    {
                        InitGamePlay.levelConf.starCookie = int.Parse(levelItem.InnerText.Trim());
                    }
                    if (levelItem.Name == "CollectType" && levelItem.InnerText.Trim() != string.Empty)
                    {
                        // Entries are not trimmed after splitting, so "a, b" stores " b" with a
                        // leading space; nothing checks that this array's length matches
                        // collectTarget.
                        InitGamePlay.levelConf.collectType = levelItem.InnerText.Trim().Split(',');
                    }
                    if (levelItem.Name == "CollectTarget" && levelItem.InnerText.Trim() != string.Empty)
                    {
                        string[] target = levelItem.InnerText.Trim().Split(',');
                        // A fresh array replaces any previous one, sized to the entry count: "10,
                        // 20" gives {10, 20}, since int.Parse accepts surrounding whitespace.
                        InitGamePlay.levelConf.collectTarget = new int[target.Length];
                        for (int i = 0; i < target.Length; i++)
                        {
                            InitGamePlay.levelConf.collectTarget[i] = int.Parse(target[i]);
                        }

                    }

                    if (levelItem.Name == "Star1")
                    {
                        // scoreOfStar must already be allocated with at least three slots; Star1
                        // to Star3 fill indexes 0 to 2.
                        InitGamePlay.levelConf.scoreOfStar[0] = int.Parse(levelItem.InnerText.Trim());
                    }
                    if (levelItem.Name == "Star2")
                    {
                        InitGamePlay.levelConf.scoreOfStar[1] = int.Parse(levelItem.InnerText.Trim());
                    }
                    if (levelItem.Name == "Star3")
                    {
                        InitGamePlay.levelConf.scoreOfStar[2] = int.Parse(levelItem.InnerText.Trim());
                    }
                    //----------------------Row
                    if (levelItem.Name == "Row0")
                    {
                        // Each RowN tag fills map[N, i] with the raw, untrimmed string from column
                        // i, e.g. "1,0,2" sets map[0,0] to map[0,2]; a row longer than the map's
                        // second dimension throws IndexOutOfRangeException, and a shorter one
                        // leaves the remaining cells unchanged.
                        string[] rowValue = levelItem.InnerText.Trim().Split(',');
                        for (int i = 0; i < rowValue.Length; i++)
                        {
                            InitGamePlay.levelConf.map[0, i] = rowValue[i];
                        }


                    }
                    if (levelItem.Name == "Row1")
                    {
                        string[] rowValue = levelItem.InnerText.Trim().Split(',');
                        for (int i = 0; i < rowValue.Length; i++)
                        {
                            InitGamePlay.levelConf.map[1, i] = rowValue[i];
                        }


                    }
                    if (levelItem.Name == "Row2")
                    {
                        string[] rowValue = levelItem.InnerText.Trim().Split(',');
                        for (int i = 0; i < rowValue.Length; i++)
                        {
                            InitGamePlay.levelConf.map[2, i] = rowValue[i];
                        }


                    }
                    if (levelItem.Name == "Row3")
                    {
                        string[] rowValue = levelItem.InnerText.Trim().Split(',');
                        for (int i = 0; i < rowValue.Length; i++)
                        {
                            InitGamePlay.levelConf.map[3, i] = rowValue[i];
                        }

                    }
                    if (levelItem.Name == "Row4")
                    {

                        string[] rowValue = levelItem.InnerText.Trim().Split(',');
                        for (int i = 0; i < rowValue.Length; i++)
                        {
                            InitGamePlay.levelConf.map[4, i] = rowValue[i];
                        }

                    }
                    if (levelItem.Name == "Row5")
                    {

                        string[] rowValue = levelItem.InnerText.Trim().Split(',');
                        for (int i = 0; i < rowValue.Length; i++)
                        {
                            InitGamePlay.levelConf.map[5, i] = rowValue[i];
                        }


                    }
                    if (levelItem.Name == "Row6")
                    {

                        string[] rowValue = levelItem.InnerText.Trim().Split(',');
                        for (int i = 0; i < rowValue.Length; i++)
                        {
                            InitGamePlay.levelConf.map[6, i] = rowValue[i];
                        }


                    }
                    // Only Row0 to Row7 are read, so the map holds at most eight rows from the XML
                    // and any RowN tag beyond Row7 is ignored.
                    if (levelItem.Name == "Row7")
                    {

                        string[] rowValue = levelItem.InnerText.Trim().Split(',');
                        for (int i = 0; i < rowValue.Length; i++)
                        {
                            InitGamePlay.levelConf.map[7, i] = rowValue[i];
                        }


                    }

                }
            }
        }
    }
}
