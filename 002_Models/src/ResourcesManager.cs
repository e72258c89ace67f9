/*
 * Central place for save-key names, Resources paths and loading helpers. Besides thin wrappers
 * over Resources.Load and LoadAll, it preloads a scene's resources from a JSON manifest stored as
 * a text asset under ResPathLoad. The manifest lists paths with type names; each type is resolved
 * by name, each object is loaded, and the results are kept in currentSceneRes. The public loader
 * does this one item per frame on a caller's coroutine and reports progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Plugins.Json;
using System;
using System.Reflection;

public class ResourcesManager
{
    /// <summary>
    /// Resources-relative folder of the per-scene manifests; each manifest's asset name is the
    /// scene name.
    /// </summary>
    public const string ResPathLoad = "Data/Resources/";
    public const string ResPathSave = "/Resources/Data/Resources/";

    /// <summary>
    /// Keys for Prefs; WIN_STAGE and WIN_STAGE_RETRY are format strings that take one argument.
    /// </summary>
    public struct SaveKey
    {
        public const string BGMonoff = "bgmonoff";
        public const string WaveData = "maxwave";
        public const string Coin = "coinamount";
		public const string BasicSkill = "basicattacklevel";
		public const string SKILL_LEVEL = "SKILL_LEVEL";
		public const string SKILL_SELECTED = "SKILL_CURRENT";
        public const string WIN_STAGE = "win stage {0}";
        public const string WIN_STAGE_RETRY = "win stage {0} retry";
        public const string PLAYED = "played time";


        /// <summary>
        /// The key list that Prefs.DeleteAll walks.
        /// </summary>
        public static string[] AllKeys()
        {
            return new string[]{
                BGMonoff,
				SaveKey.WaveData,
                Coin,
				BasicSkill,
                SKILL_LEVEL,
                SKILL_SELECTED,
                WIN_STAGE,
                PLAYED
            };
        }
    }

    /// <summary>
    /// Resources paths; entries with {0} or {1} are format strings, and the rest are prefixes or
    /// full paths.
    /// </summary>
    public struct Path
    {
        public const string Audio = "Audio/";
        public const string Loading = "Materials/Loading/";

        public const string GuiPrefab = "Prefabs/GUI/";
        public const string IngamePrefab = "Prefabs/Ingame/";
        public const string UfoPrefab = "Prefabs/Model/Ufo/ufo";
        public const string UfoAnimation = "Prefabs/Model/Ufo/Animation/ufo";
        public const string HumanPrefab = "Prefabs/Model/Human/human";
        public const string SkillPrefab = "Prefabs/Ingame/Skill/";
		public const string SkillBtnImage = "Materials/Skills/btn_Skill{0}_{1}";
        public const string SkillMaterial = "Materials/Skills/";
        public const string SkillDescMagerial = "Materials/Skills/Desc/skill{0}";
        public const string BasicSkillIngameMaterial = "Materials/BasicSkill/Ingame/lv";
        public const string BasicSkillShopMaterial = "Materials/BasicSkill/Shop/lv";
        public const string UfoData = "Data/ufodata";
        
        public const string SelectMenu = "Prefabs/SelectMenu/";
        public const string SelectMenuTitle = "Materials/SelectMenu/";
        public const string ShopSkill = "Materials/Shop/Skill/";
        public const string StageMaterial = "Materials/Stage/btn_stage_{0}_{1}";
        public const string MoreCoinMaterial = "Materials/MoreCoin/{0}";
        public const string EnemyNotice = "Materials/EnemyNotice/notice_ufo_{0}";
    }

    public static T[] LoadAll<T>(string path)
    {
        UnityEngine.Object[] items = Resources.LoadAll(path, typeof(T));
        
        // Each loaded object is cast to T through object.
        return Array.ConvertAll<UnityEngine.Object,T>(items,input => (T)(object)input);
    }

    /// <summary>
    /// For a reference type T, this returns null when nothing is found at the path.
    /// </summary>
    public static T Load<T>(string path)
    {        
        object items = Resources.Load(path, typeof(T));
        return (T)items;
    }

    /// <summary>
    /// Result of the last finished preload; it holds references to the loaded objects.
    /// </summary>
    static SceneRes currentSceneRes;


    /// <summary>
    /// Synchronous preload of the manifest named after the currently loaded level. It returns false
    /// and keeps the previous result when no manifest exists.
    /// </summary>
    static bool LoadSceneData(string sceneName)
    {
        bool ret = false;

        TextAsset textAsset = Resources.Load(ResPathLoad + Application.loadedLevelName, typeof(TextAsset)) as TextAsset;
        if (textAsset != null)
        {
            SceneResText resText = JsonInterface.DeserializeObject<SceneResText>(textAsset.text);

            SceneRes res = new SceneRes();
            
            res.name = resText.name;
            res.datas = new ResData[resText.paths.Length];

            for (int i = 0; i < resText.paths.Length; ++i)
            {
                ResData resData = new ResData();
                resData.name = resText.paths[i].path;
                resData.data = Resources.Load(resText.paths[i].path,GetType(resText.paths[i].type));
                
                res.datas[i] = resData;
            }

            currentSceneRes = res;

            ret = true;
        }

        return ret;
    }
        
    /// <summary>
    /// Starts an asynchronous preload on instance; without a manifest nothing starts and progress
    /// is never called. Because the coroutine belongs to instance, destroying or deactivating that
    /// object stops the load.
    /// </summary>
    public static void LoadSceneData(string sceneName, MonoBehaviour instance, Action<string, float> progress)
    {
        TextAsset textAsset = Resources.Load(ResPathLoad + sceneName, typeof(TextAsset)) as TextAsset;
        if (textAsset != null)
        {
            SceneResText resText = JsonInterface.DeserializeObject<SceneResText>(textAsset.text);

            SceneRes res = new SceneRes();

            res.name = resText.name;
            res.datas = new ResData[resText.paths.Length];

            instance.StartCoroutine(PrepareData(res, resText, progress));
        }
    }

    /// <summary>
    /// Loads one item per frame. With four paths, progress reports 0.25, 0.5, 0.75 and 1.0, and
    /// currentSceneRes is replaced just before the 1.0 report, so a reader sees either the old set
    /// or the complete new one. With no paths, neither happens.
    /// </summary>
    static System.Collections.IEnumerator PrepareData(SceneRes res, SceneResText text, Action<string, float> progress)
    {
        for (int i = 0; i < text.paths.Length; ++i)
        {
            ResData data = new ResData();
            data.name = text.paths[i].path;
            data.data = Resources.Load(text.paths[i].path, GetType(text.paths[i].type));

            res.datas[i] = data;

            yield return null;

            if ((i+1) == text.paths.Length)
            {
                currentSceneRes = res;
            }

            if (progress != null)
            {
                progress(res.name, (i + 1) / (float)text.paths.Length);
            }
        }
    }

    public class SceneRes
    {
        public string name;
        public ResData[] datas;
    }

    public class ResData
    {
        public string name;
        public object data;
    }

    public class SceneResText
    {
        public string name;
        public ResDataText[] paths;
    }

    public class ResDataText
    {
        public string path;
        public string type;

        public ResDataText()
        {
            
        }
        
        /// <summary>
        /// Stores the type's full name, the form GetType resolves back.
        /// </summary>
        public ResDataText(string path, Type type)
        {
            this.path = path;
            this.type = type.ToString();
        }
    }


    /// <summary>
    /// Tries Type.GetType first. Failing that, it takes the text before the first dot as the
    /// assembly name, so UnityEngine.AudioClip is looked up in the UnityEngine assembly; the name
    /// must contain a dot for this step.
    /// </summary>
    static Type GetType(string TypeName)
    {
        var type = Type.GetType(TypeName);
        if (type != null)
            return type;

        var assemblyName = TypeName.Substring(0, TypeName.IndexOf('.'));
        var assembly = Assembly.Load(assemblyName);

        if (assembly == null)
            return null;

        return assembly.GetType(TypeName);
    }
}
