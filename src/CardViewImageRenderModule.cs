/*
 * Turns card data into textures by laying out an off-screen card prefab, either hand-sized or
 * compact, and rendering it into a render texture. Results are kept in one loadable and savable
 * cache per view type. Handler answers at once on a cache hit; on a miss it queues the request and
 * starts RenderProcessChore. The chore takes requests in arrival order, renders the ones that
 * still miss the cache, and replies to them along with any queued requests for the same card. When
 * the queue is empty it saves any dirty cache and stops. Init must run before queued work can
 * start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZenviRen.AssetBundle;
using EvtaRel.Data;
using Melvezo;
using IxmeZa;

[RegisterOnLoad(DontLoadOnPlayMode = true)]
public partial class CardViewImageRenderModule : Module
{
	/// <summary>
	/// Carries everything needed to render one card view. The card name, the level as text, the
	/// three hashes and the view size together decide whether a cached image can be reused.
	/// </summary>
	public class RenderRequest : Melvezo.SuccessRequestBase
	{
		public readonly CardViewImage ViewImage;
		
		public readonly CardViewType ViewType;
		public readonly CardData Data;
		public readonly CardViewData ViewData;
		public readonly int Level;

		/// <summary>
		/// These values go to the cache's existence check and are stored alongside a newly rendered
		/// image, so a change in any of them makes the cached copy unusable.
		/// </summary>
		public readonly int DataHash;
		public readonly int DataTranslateHash;

		public readonly int ViewHash;
		
		public readonly CardDataImageResolution RenderResolution;

		/// <summary>
		/// The rendered (or cached) image, set before the reply.
		/// </summary>
		public Texture2D Texture;

		public RenderRequest(CardViewImage viewImage, CardViewType viewType, CardData data, CardViewData viewData, int level,
			int dataHash, int dataTranslateHash, int viewHash, CardDataImageResolution renderResolution)
		{
			ViewImage = viewImage;
			ViewType = viewType;
			Data = data;
			ViewData = viewData;
			Level = level;
			DataHash = dataHash;
			DataTranslateHash = dataTranslateHash;
			ViewHash = viewHash;
			RenderResolution = renderResolution;
		}
	}

	/// <summary>
	/// Pending cache misses, served first-in first-out; while it is non-empty IsBusy reports true.
	/// </summary>
	List<RenderRequest> requestQueue = new List<RenderRequest>();

	PointI handCardSize;
	PointI compactCardSize;
	CardViewLayout handCard;
	CardViewLayout compactCard;

	Chore renderProcessChore;
	CardViewImageCache handCache;
	RenderTexture handRT;
	CardViewImageCache compactCache;
	RenderTexture compactRT;
	
	/// <summary>
	/// Set only by Init. Until then Handler still queues misses, but renderProcessChore does not
	/// exist yet, so nothing is started.
	/// </summary>
	bool initialized = false;

	public bool IsBusy()
	{
		return requestQueue.Count > 0;
	}

	public override void OnRegistered()
	{
	}

	public void Init()
	{
		initialized = true;

		handCardPrefab = BundleResources.Load<GameObject>("Prefabs/UI/Card/CARD_Hand");
		compactCardPrefab = BundleResources.Load<GameObject>("Prefabs/UI/Card/CARD_Compact");

		// The prefab's rect size is cut to whole pixels, e.g. 200.7 x 300.4 becomes 200 x 300.
		// That size is both the render texture size and part of the cache key.
		Rect rect = handCardPrefab.GetComponent<RectTransform>().rect;
		Vector2 size = rect.size;
		handCardSize = new PointI((int)size.x, (int)size.y);

        rect = compactCardPrefab.GetComponent<RectTransform>().rect;
        size = rect.size;
        compactCardSize = new PointI((int)size.x, (int)size.y);

		SetupCanvas();

		renderProcessChore = Chore.Create(RenderProcessChore);
		
		// When no stored cache is loaded, a fresh one is initialised with the card size.
		handCache = CardViewImageCache.Load("Hand");
		if(null == handCache)
		{
			handCache = new CardViewImageCache();
			handCache.Init("Hand", handCardSize, PointI.One);
		}

		// RT 는 텍스처 저장 용도일 뿐 프리팹 크기는 명확히 유지
		handRT = RenderTexture.GetTemporary(handCardSize.x, handCardSize.y, 0, RenderTextureFormat.ARGB32);

		compactCache = CardViewImageCache.Load("Compact");
		if(null == compactCache)
		{
			compactCache = new CardViewImageCache();
			compactCache.Init("Compact", compactCardSize, PointI.One);
		}

		compactRT = RenderTexture.GetTemporary(compactCardSize.x, compactCardSize.y, 0, RenderTextureFormat.ARGB32);
	}

	/// <summary>
	/// Both render textures came from GetTemporary, so they are handed back with ReleaseTemporary
	/// rather than destroyed.
	/// </summary>
	public override void OnUnregistering()
	{
		if(null != canvas)
		{
			GameObjectEx.Destroy(canvas.gameObject);
		}

		RenderTexture.ReleaseTemporary(compactRT);
		compactRT = null;
		compactCache = null;

		RenderTexture.ReleaseTemporary(handRT);
		handRT = null;
		handCache = null;

		canvas = null;

		handCard = null;
		compactCard = null;
	}
	
	[RequestHandler]
	private void Handler(RenderRequest req)
	{
		if(false == IsValidRequest(req))
		{
			req.ReplyResult(false);
			return;
		}
		
		// Drops any earlier queued request for the same ViewImage, so only the newest one is
		// rendered. Requests with a null ViewImage never remove others.
		requestQueue.Remove(request => null != req.ViewImage && request.ViewImage == req.ViewImage);
		
		string dataName = req.Data.name;
		int level = req.Level;
		// The level in text form serves as the version key for the cache and for ReplyAll.
		string dataLevel = level.ToString();
		
		int dataHash = req.DataHash;
		int dataTranslateHash = req.DataTranslateHash;
		int viewHash = req.ViewHash;
			
		PointI size = (req.ViewType == CardViewType.Hand) ? handCardSize : compactCardSize;
		
		CardDataImageResolution resolution = req.RenderResolution;
		
		CardViewImageCache cache = (req.ViewType == CardViewType.Hand) ? handCache : compactCache;

		// A hit needs a matching entry whose stored resolution is at least the requested one. An
		// image cached at a higher resolution serves a lower request, but not the other way round.
		if(null != cache && cache.ExistImage(
			dataName, dataLevel, dataHash, dataTranslateHash, viewHash, size) &&
			cache.IsHigherOrEqualResolutionTo(dataName, resolution))
		{
			cache.GetImage(dataName, out req.Texture);
			req.ReplyResult(true);
			return;
		}
		
		requestQueue.Add(req);

		if(initialized && false == renderProcessChore.IsExecuting)
		{
			renderProcessChore.Execute();
		}
	}

	IEnumerator RenderProcessChore()
	{
		while(true)
		{
			if(0 < requestQueue.Count)
			{
				// Rebuilt when the canvas or either layout is null, as after OnUnregistering
				// cleared them.
				if(null == canvas || null == handCard || null == compactCard)
				{
					SetupCanvas();
				}

				RenderRequest request = requestQueue[0];
				requestQueue.RemoveAt(0);

				string dataName = request.Data.name;
                int level = request.Level;
                string dataLevel = level.ToString();
					
				int dataHash = request.DataHash;
				int dataTranslateHash = request.DataTranslateHash;
				int viewHash = request.ViewHash;

				PointI viewImageSize = (request.ViewType == CardViewType.Hand) ? handCardSize : compactCardSize;
				CardDataImageResolution resolutionToRender = request.RenderResolution;
				RenderTexture renderTexture = (request.ViewType == CardViewType.Hand) ? handRT : compactRT;
				
				CardViewImageCache cache = (request.ViewType == CardViewType.Hand) ? handCache : compactCache;

				// Checked again here because an earlier request in the same run may already have
				// filled this entry.
				if(false == cache.ExistImage(
					dataName, dataLevel, dataHash, dataTranslateHash, viewHash, viewImageSize) ||
                    false == cache.IsHigherOrEqualResolutionTo(dataName, resolutionToRender))
				{
					CardViewLayout viewLayout = (request.ViewType == CardViewType.Hand) ? handCard : compactCard;
					Transform targetTransform = (request.ViewType == CardViewType.Hand) ? handCard.transform : compactCard.transform;
					
					// The layouts run in AsyncMode, set in SetupCanvas, so rendering waits for the
					// AsyncUpdateComplete message.
					viewLayout.Set(
						request.Data,
						request.Level,
						0);
					
					yield return WaitFor.Message<CardViewLayout.AsyncUpdateComplete>(null);

					// Waits up to 11 frames for a current camera: the loop breaks once waitCount
					// drops from 10 to -1. After that it renders anyway.
					int waitCount = 10;
					while(null == Camera.current)
					{
						yield return null;

						if(--waitCount < 0)
						{
							break;
						}
					}

					// Clearing to transparent keeps the previous card's pixels out of the shared
					// render texture.
					GraphicRenderTextureHelper.RenderGraphicNow(renderTexture, targetTransform as RectTransform, Color.clear);

					cache.UpdateImage(
						dataName,
                        dataLevel,
						
						dataHash,
						dataTranslateHash,
						viewHash,
						
						resolutionToRender,
						
						viewImageSize,
						
						renderTexture);
				}

				Texture2D texture;
				cache.GetImage(dataName, out texture);
				request.Texture = texture;
				request.ReplyResult(true);

				// Other queued requests for the same card then get this texture without another
				// render.
				ReplyAll(request.ViewType, dataName, dataLevel, texture);
			}
			else
			{
				// Only when the queue has drained are dirty caches written, which batches the
				// saves.
				if(handCache.IsDirty)
				{
					handCache.Save();
				}

				if(compactCache.IsDirty)
				{
					compactCache.Save();
				}

				// Ends the chore; the next cache miss in Handler starts it again.
				yield break;
			}
		}
	}

	/// <summary>
	/// Matches on view type, card name and level text only; the hashes and resolution are not
	/// compared.
	/// </summary>
	void ReplyAll(CardViewType type, string name, string version, Texture2D texture)
	{
		for(int i = 0; i < requestQueue.Count; ++i)
		{
			RenderRequest renderRequest = requestQueue[i];
			CardViewType requestType = renderRequest.ViewType;
			string imageName = renderRequest.Data.name;
			int level = renderRequest.Level;
			string imageVersion = level.ToString();

			if(requestType != type)
			{
				continue;
			}
			
			if(imageName == name &&
				imageVersion == version)
			{
				renderRequest.Texture = texture;
				renderRequest.ReplyResult(true);
				requestQueue.RemoveAt(i);

				// RemoveAt shifts the next element into index i, so stepping back makes sure it is
				// still examined.
				--i;
			}
		}
	}

	/// <summary>
	/// Only Hand and Compact views can be served, and both Data and ViewData must be present.
	/// </summary>
	bool IsValidRequest(RenderRequest req)
	{
		if(req.ViewType != CardViewType.Hand && req.ViewType != CardViewType.Compact)
		{
			Debug.LogError("Requested for unsupported types");
			return false;
		}

		if(null == req.Data ||
			null == req.ViewData)
		{
			Debug.LogError("Parameter missing in request");
			return false;
		}

		return true;
	}

	/// <summary>
	/// Depends on the prefabs that Init loads.
	/// </summary>
	void SetupCanvas()
	{
		canvas = new GameObject("CardViewImageRenderModuleCanvas");

		GameObject handCardGO = GameObject.Instantiate(handCardPrefab, canvas.transform);

		if(null != handCardGO)
		{
			handCard = handCardGO.GetComponent<CardViewLayout>();
			handCard.AsyncMode = true;
		}

		GameObject compactCardGO = GameObject.Instantiate(compactCardPrefab, canvas.transform);

		if(null != compactCardGO)
		{
			compactCard = compactCardGO.GetComponent<CardViewLayout>();
			compactCard.AsyncMode = true;
		}

		// In play mode the canvas survives scene loads. Outside play mode, the whole hierarchy is
		// hidden and excluded from saving.
		if(Application.isPlaying)
		{
			GameObject.DontDestroyOnLoad(canvas);
		}
		else
		{
			SetHideFlags(canvas, HideFlags.HideAndDontSave);
		}
		
	}

	/// <summary>
	/// Recurses through every child, because hideFlags set on a parent are not inherited by its
	/// children.
	/// </summary>
	void SetHideFlags(GameObject go, HideFlags flags)
	{
		go.hideFlags = flags;

		foreach (Transform t in go.transform)
		{
			SetHideFlags(t.gameObject, flags);
		}
	}
}
