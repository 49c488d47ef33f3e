/*
 * Tracks whether an asset load has finished and how far it has got, copying isDone and progress
 * from a Unity resource request, asset-bundle request or WWW download, and offers one shared
 * instance that is already finished.
 */
using UnityEngine;

/// <summary>
/// 资源加载进度状态以及资源
/// </summary>
public class LoadState
{
    static LoadState completeState;
    public bool isDone;
    public float progress;
    /// <summary>
    /// 完成状态的LoadState, 用于实现IEnumerator的复用. 必须串行使用.
    /// </summary>
    public static LoadState CompleteState
    {
        get
        {
            // Created on first use with isDone true and progress 1; the fields stay public, so a
            // caller that writes to them changes the instance for every later user.
            if (completeState == null)
            {
                completeState = new LoadState();
                completeState.isDone = true;
                completeState.progress = 1;
            }
            return completeState;
        }
    }
    public void UpdateProgress(ResourceRequest resourceRequest)
    {
        this.isDone = resourceRequest.isDone;
        this.progress = resourceRequest.progress;
    }
    public void UpdateProgress(AssetBundleCreateRequest assetBundleCreateRequest)
    {
        this.isDone = assetBundleCreateRequest.isDone;
        this.progress = assetBundleCreateRequest.progress;
    }
    public void UpdateProgress(WWW www)
    {
        this.isDone = www.isDone;
        this.progress = www.progress;
    }
}
