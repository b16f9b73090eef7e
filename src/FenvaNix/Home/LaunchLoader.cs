/*
 * Drives the startup load as four batch steps run in the order they are added: manifests, shader
 * bundles, static sheet data, then other pooled objects and UI panels. Enter registers all four
 * steps before calling the base Enter, so the base class sees the full list. The shader and sheet
 * steps read the project2manifest and manifest2allbundlenames dictionaries of the manifest pool,
 * so they are added after the manifest preload step. On success Enter shows the first loading
 * panel, and LoadComplete does its extra work before handing completion to the base class.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
namespace FenvaNix
{
    public class LaunchLoader : WMultBatchLoader
    {
        #region 构造
        public LaunchLoader() : base()
        {
        }
        #endregion

        #region  重载方法

        /// <summary>
        /// 启动加载器入口
        /// </summary>
        /// <param name="args">附加状态参数</param>
        /// <returns></returns>
        public override bool Enter(params object[] args)
        {
            //清单加载
            AddLoader(new WBatchLoader(0.1f, new Action(LoadAllMainfest), false));
            //着色器加载
            AddLoader(new WBatchLoader(0.3f, new Action(LoadAllShader), false));
            //静态数据加载
            AddLoader(new WBatchLoader(0.4f, new Action(LoadAllStaticData), false));
            //增加加载
            AddLoader(new WBatchLoader(0.2f, new Action(LoadOthers), false));

            // If the base Enter refuses, no panel is touched and Enter returns false. If the first
            // loading panel is already on its way to opening, its progress is reset instead of
            // opening a second one.
            if (base.Enter(args))
            {
                if (WEntry.instance.GetManager<WUIManager>().IsPanelWillOpened<WFirstLoadingPanel>())
                {
                    WEntry.instance.GetManager<WUIManager>().GetPanel<WFirstLoadingPanel>().ResetProgress();
                }
                else
                {
                    WEntry.instance.GetManager<WUIManager>().OpenPanel<WFirstLoadingPanel>(true, null);
                }
                return true;
            }

            return false;
        }

        private void LoadAllMainfest()
        {
            //预缓存所有清单
            WEntry.instance.GetLogic<WMainfestPool>().PreLoadAllManifest();

        }

        //加载着色器
        private void LoadAllShader()
        {
            string suffix = ".shader.bundle";
            // The project keys are copied into a list before the loop. Each manifest is then
            // looked up again with TryGetValue, so projects with a null manifest or with no
            // bundle-name array are skipped rather than throwing.
            List<EResourcesProject> projectList = WTools.ToDynList(WEntry.instance.GetLogic<WMainfestPool>().project2manifest.Keys);
            for (int i = 0, imax = projectList.Count; i < imax; i++)
            {
                EResourcesProject project = projectList[i];
                AssetBundleManifest manifest;

                if (!WEntry.instance.GetLogic<WMainfestPool>().project2manifest.TryGetValue(project, out manifest) || manifest == null)
                    continue;

                string[] Bundlenames;
                if (!WEntry.instance.GetLogic<WMainfestPool>().manifest2allbundlenames.TryGetValue(manifest, out Bundlenames))
                    continue;

                for (int j = 0, jmax = Bundlenames.Length; j < jmax; j++)
                {
                    // The full bundle path is the project's asset prefix, a slash and the bundle
                    // name. Only names ending in ".shader.bundle" are requested from the shader
                    // pool: a bundle "a.shader.bundle" in project P becomes prefix(P) +
                    // "/a.shader.bundle", while "a.asset.bundle" is ignored.
                    string bundleName = WTools.GetAssetPathPrefix(project) + "/" + Bundlenames[j];
                    if (Bundlenames[j].EndsWith(suffix))
                        WEntry.instance.GetLogic<WShaderPool>().GetObjectNoSync(bundleName);
                }
            }
        }

        //加载静态数据
        private void LoadAllStaticData()
        {
            // The prefix is lowered to "assets/wxlsxassets" so it can match lowercase bundle
            // names. A bundle is loaded only if its name contains this prefix and ends with
            // ".asset.bundle".
            string sheetprefix = "Assets/WXlsxAssets".ToLower();
            string suffix = ".asset.bundle";

            //取出通用资源清单
            AssetBundleManifest manifest = WEntry.instance.GetLogic<WMainfestPool>().project2manifest[EResourcesProject.Resources];

            //试取出通用资源库的所有资源列表
            if (manifest != null)
            {
                // Unlike the shader step, both dictionary lookups here use indexers. A missing
                // Resources entry in either dictionary throws KeyNotFoundException instead of
                // being skipped.
                foreach (string bundleName in WEntry.instance.GetManager<WPoolManager>().GetLogic<WMainfestPool>().manifest2allbundlenames[manifest])
                {
                    if (bundleName.Contains(sheetprefix) && bundleName.EndsWith(suffix))
                        WEntry.instance.GetLogic<WSheetDataPool>().GetObjectNoSync(WTools.GetAssetPathPrefix(EResourcesProject.Resources) + "/" + bundleName);
                }
            }
        }
        private void LoadOthers()
        {
            // Preloads the game object pool with an empty path and a count of 100, then preloads
            // every UI panel through UIManager.
            WEntry.instance.GetLogic<WGameObjectPool>().Preload(string.Empty, 100, null);
            WEntry.instance.GetManager<UIManager>().PreLoadAllPanel();
        }

        protected override void LoadComplete()
        {
            // The log reads the line scene's level dictionary count. That read and
            // GetLevelRowData(1) both happen before base.LoadComplete runs.
            Debug.Log("缓存一次连线游戏的关卡数据 " + LineGamingScene.diff2levelDataListDict.Count);
            MyTools.GetLevelRowData(1);
            base.LoadComplete();
        }
        #endregion
    }
}
