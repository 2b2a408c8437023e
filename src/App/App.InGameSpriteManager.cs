/*
 * Loads sprites from asset bundles on demand, caches them by sprite name and applies them to UI
 * Images once ready. A request for a cached name is applied at once. Otherwise a load starts
 * unless one is already pending for that name, the Image gets the loading placeholder, and a
 * pending entry is kept. Update polls pending entries each frame and fills in Images whose sprite
 * has reached the cache. Start preloads the placeholder and the Bim icons, and ClearAll drops the
 * cache and pending requests.
 */
using Zenlavan;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace App
{
	/// <summary>
	/// Assetbundle管理 spriteについては別のスクリプトに切り出しておく
	/// </summary>
	public class InGameSpriteManager : LocalSystem<InGameSpriteManager>
	{
        //assetbundle事前保持用辞書
        private Dictionary<string, SpriteInfo> m_SpriteDic = new Dictionary<string, SpriteInfo>();

        /// <summary>
        /// Pending Images waiting for a sprite, with at most one entry per Image instance id when
        /// added through ReqApplySprite.
        /// </summary>
        private List<RequestInfo> m_RequestInfoList = new List<RequestInfo>();
        
        /// <summary>
        /// 使用する際、ハンドルを制御するためListに保持しておく
        /// </summary>
        [Serializable]
        public class SpriteInfo
        {
            public AssetBundleHandleBase m_SpriteAB;
            public Sprite m_Sprite;
        }

        /// <summary>
        /// 要求待ち用クラス
        /// </summary>
        [Serializable]
        public class RequestInfo
        {
            public RequestInfo(Image target ,string req,int id)
            {
                m_Target = target;
                m_ReqSpriteName = req;
                m_Id = id;
            }
            public Image m_Target;          //適用対象
            public string m_ReqSpriteName;  //リクエスト
            public int m_Id;                //リクエストが来た時に発行する対象のID
        }

        /// <summary>
        /// Receives every sprite added to the cache alongside m_SpriteDic and is cleared with it.
        /// </summary>
        public List<SpriteInfo> m_DebugList = new List<SpriteInfo>();

        //アイコンのAssetBundlePath関連=============
        public static readonly string BIM_ICON_BUNDLE_PATH = "textures/icon/bim/";
        public static readonly string SKILL_ICON_BUNDLE_PATH = "textures/icon/skill/";
        public static readonly string MAP_IMAGE_BUNDLE_PATH = "textures/map/";
        public static readonly string ITEM_ICON_BUNDLE_PATH = "textures/icon/item/";

        // Use this for initialization
        void Start()
        {
            Preload();
        }

        /// <summary>
        /// 全てのSprite読み込み済み状態を削除する、主にシーン遷移時に読み込んだ状態を破棄
        /// </summary>
        public void ClearAll()
        {
            m_SpriteDic.Clear();
            m_RequestInfoList.Clear();
            m_DebugList.Clear();
        }

        /// <summary>
        /// sprite取得
        /// </summary>
        /// <param name="spriteName"></param>
        /// <returns></returns>
        public Sprite GetSprite(string spriteName)
        {
            if (m_SpriteDic.ContainsKey(spriteName))
            {
                // The cache is keyed by sprite name alone, so the same name loaded from different
                // bundle paths shares one entry. Names not yet loaded give null.
                return m_SpriteDic[spriteName].m_Sprite;
            }
            return null;
        }

        /// <summary>
        /// sprite要求
        /// 読み込みが完了したら適用する
        /// </summary>
        /// <param name="applyTarget">適用先</param>
        /// <param name="spriteName">取得したいsprite名</param>
        public void ReqApplySprite(Image applyTarget, string spriteName,string bundlePath)
        {
            if (applyTarget == null || string.IsNullOrEmpty(spriteName))
            {
                return;
            }

            if (m_SpriteDic.ContainsKey(spriteName))
            {
                applyTarget.sprite = m_SpriteDic[spriteName].m_Sprite;
            }
            else   //テクスチャ存在しない場合はTexture読み込み先に飛ばす
            {
                bool already =false,apply=false;
                // Pending entries are matched by Image instance id. An Image that asked for "x"
                // and now asks for "y" has its entry switched to "y", and "y" is loaded unless
                // another pending entry already waits for it.
                int gInstanceID = applyTarget.GetInstanceID();
                //リクエストがすでに存在するかどうかチェック
                for(int i = 0; i < m_RequestInfoList.Count ;i++)
                {
                    if(m_RequestInfoList[i].m_ReqSpriteName== spriteName)
                    {
                        already = true;
                    }
                    if(m_RequestInfoList[i].m_Id == gInstanceID)
                    {
                        //現在の対象が別のものにリクエストを要求しようとしていた場合は上書きする
                        m_RequestInfoList[i].m_Target = applyTarget;
                        m_RequestInfoList[i].m_ReqSpriteName = spriteName;

                        apply = true;
                    }
                }

                //読み込み済みでない場合はAssetBundleの読み込みから始める
                if(!already)
                {
                    ReqLoadSprite(spriteName,bundlePath);
                }

                if(!apply)
                {
                    m_RequestInfoList.Add(new RequestInfo(applyTarget, spriteName ,gInstanceID));
                }

                // The placeholder shows until Update applies the real sprite; if the placeholder
                // itself is not cached yet, this sets null.
                applyTarget.sprite = GetSprite("ui_loading_test");
            }
        }

        /// <summary>
        /// Bimアイコンをリクエスト
        /// </summary>
        /// <param name="applyTarget"></param>
        /// <param name="spriteName"></param>
        public void ReqApplyBimIcon(Image applyTarget , string spriteName)
        {
            // For example, spriteName "abc" loads "textures/icon/bim/abc.assetbundle"; the other
            // three helpers differ only in the folder.
            ReqApplySprite(applyTarget, spriteName, BIM_ICON_BUNDLE_PATH + spriteName + ".assetbundle");
        }

        /// <summary>
        /// スキルアイコンをリクエスト
        /// </summary>
        /// <param name="applyTarget"></param>
        /// <param name="spriteName"></param>
        public void ReqApplySkillIcon(Image applyTarget, string spriteName)
        {
            ReqApplySprite(applyTarget, spriteName, SKILL_ICON_BUNDLE_PATH + spriteName + ".assetbundle");
        }

        /// <summary>
        /// マップイメージアイコンをリクエスト
        /// </summary>
        /// <param name="applyTarget"></param>
        /// <param name="spriteName"></param>
        public void ReqApplyMapImage(Image applyTarget, string spriteName)
        {
            ReqApplySprite(applyTarget, spriteName, MAP_IMAGE_BUNDLE_PATH + spriteName + ".assetbundle");
        }

        /// <summary>
        /// アイテムアイコンをリクエスト
        /// </summary>
        /// <param name="applyTarget"></param>
        /// <param name="spriteName"></param>
        public void ReqApplyItemIcon(Image applyTarget, string spriteName)
        {
            ReqApplySprite(applyTarget, spriteName, ITEM_ICON_BUNDLE_PATH + spriteName + ".assetbundle");
        }

        /// <summary>
        /// AssetBundle読み込みリクエスト
        /// </summary>
        /// <param name="spriteName"></param>
        /// <param name="bundlePath"></param>
        public void ReqLoadSprite(string spriteName,string bundlePath)
        {
            // Starts a load even if the same name is already cached or loading; Load then keeps
            // only the first result in the cache.
            StartCoroutine(Load(spriteName , bundlePath));
        }

        /// <summary>
        /// assetbundle読み込み
        /// </summary>
        private System.Collections.IEnumerator Load(string spriteName ,string bundlePath)
        {
            // The loader's enumerator is stepped here and each of its yields is passed on, so the
            // bundle loads across frames. Its final Current is taken as the bundle handle.
            var coroutine = ResourceLoader.LoadAssetBundlePPF(bundlePath);
            while (coroutine.MoveNext())
            {
                yield return coroutine.Current;
            }

            var handle = coroutine.Current as AssetBundleHandleBase;
            // A missing handle or texture ends the coroutine silently, leaving nothing in the
            // cache.
            if (handle == null)
            {
                //失敗した場合
                yield break;
            }

            //AssetBundleより読み込み
            var asset = handle.LoadAsset<Texture2D>(spriteName);
            if (asset == null)
            {
                yield break;
            }

            Texture2D tex = asset.Asset as Texture2D;
            SpriteInfo tmp = new SpriteInfo();

            //Spriteに変換して状態を保持しておく
            tmp.m_Sprite = Utility.CreateSpriteFromTex2D(tex);
            tmp.m_Sprite.name = spriteName;
            tmp.m_SpriteAB = handle;

            //保持しているリストが無い場合は追加しておく
            if (!m_SpriteDic.ContainsKey(spriteName))
            {
                m_SpriteDic.Add(spriteName, tmp);
                m_DebugList.Add(tmp);
            }

            yield break;
        }

        // Update is called once per frame
        void Update()
        {
            //Listたまっているかどうかチェック
            for(int i = 0; i < m_RequestInfoList.Count;)
            {
                var req = m_RequestInfoList[i];

                // Unity compares destroyed Images equal to null, so requests whose Image is gone
                // are dropped. i only advances when an entry stays, since RemoveAt shifts the next
                // one into place.
                if( req.m_Target == null)
                {
                    //参照を削除
                    m_RequestInfoList.RemoveAt(i);
                    continue;
                }

                // A request is removed as soon as its sprite is applied; entries whose sprite has
                // not arrived are checked again next frame.
                if(m_SpriteDic.ContainsKey(req.m_ReqSpriteName))
                {
                    req.m_Target.sprite = m_SpriteDic[req.m_ReqSpriteName].m_Sprite;
                    m_RequestInfoList.RemoveAt(i);
                    continue;
                }

                i++;
            }
        }

        public void Preload()
        {
            PreloadBimIcon();
            PreloadItemIcon();
        }

        public void PreloadBimIcon()
        {
            ReqLoadSprite("hud_icon_bim01", "textures/icon/bim/hud_icon_bim01.assetbundle");
            ReqLoadSprite("hud_icon_bim02", "textures/icon/bim/hud_icon_bim02.assetbundle");
            ReqLoadSprite("hud_icon_bim03", "textures/icon/bim/hud_icon_bim03.assetbundle");
            ReqLoadSprite("hud_icon_bim_mine", "textures/icon/bim/hud_icon_bim_mine.assetbundle");
            ReqLoadSprite("hud_icon_bim_homing", "textures/icon/bim/hud_icon_bim_homing.assetbundle");
        }

        public void PreloadItemIcon()
        {
            // The placeholder that ReqApplySprite shows while loading is loaded here from the item
            // icon folder.
            ReqLoadSprite("ui_loading_test", ITEM_ICON_BUNDLE_PATH + "ui_loading_test.assetbundle");
        }

    }
}
