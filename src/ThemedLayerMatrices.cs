/*
 * Keeps one TrackLayerMatrix per layer and theme, loads them as coroutines and counts their users
 * by theme context. Initialise must run first, because it sets the four asset paths in MatrixLayer
 * order. LoadLayerMatricesForThemes then creates the per-layer dictionaries, maps each context to
 * the theme that holds each asset, and steps the LoadMatrix jobs under a YieldTimer. Lookups
 * search a context's themes from last to first. Unloading drops references and destroys matrices
 * with none left, and BuildPoolRequirements runs each matrix's pool build with combined progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using ResourceMan;
using BrivaRo.FFResourceAdapters;


[Serializable]
public class ThemedLayerMatrices : MonoBehaviour
{
	public enum MatrixLayer
	{
		Laneitems = 0,
		Boost,
		BaseMeshes,
		Decorations
	};

	/// <summary>
	/// Counts the layers as the last value plus one (3 + 1 = 4), which holds only while the enum
	/// values stay contiguous from zero.
	/// </summary>
	public const int kMatrixLayerNum = (int)(MatrixLayer.Decorations + 1);

	[SerializeField]
	public class Entry
	{
		public MatrixLayer matrixLayer;
		public string theme;
		public TrackLayerMatrix matrix;
		/// <summary>
		/// Holds one item per load of a context that resolved to this entry, so the same context
		/// can appear more than once, and each unload removes one copy.
		/// </summary>
		public	List<ResourceMan.Context>	themeContextReferences	= new List<ResourceMan.Context>();

		/// <summary>
		/// The matrix is null until LoadMatrix completes, so call this only after loading has
		/// finished.
		/// </summary>
		public void ValidateForActiveThemeContexts()
		{
			for(int refIdx=0;refIdx<themeContextReferences.Count;++refIdx)
			{
				matrix.ValidateForTheme(themeContextReferences[refIdx]);
			}
		}
	}

	// Matrices are owned by their specific theme. 
	// Currently we do not need to know about what context the matrix is being used in.
	Dictionary<string,Entry> [] entriesByTheme;

	private DecorationLevel	decorationlevel;
	/// <summary>
	/// Indexed by MatrixLayer value; its length also sets the size of entriesByTheme.
	/// </summary>
	private string[]	trackLayerMatrixPaths;

	/// <summary>
	/// The argument order fixes which path belongs to which MatrixLayer index.
	/// </summary>
	public void Initialise(DecorationLevel pDecorationLevel, string pLaneItemPath, string pBoostLayerPath, string pBaseMeshPath, string pDecorationPath)
	{
		decorationlevel = pDecorationLevel;
		trackLayerMatrixPaths = new string[]
		{
			pLaneItemPath,
			pBoostLayerPath,
			pBaseMeshPath,
			pDecorationPath
		};
	}
		
	public TrackLayerMatrix	GetMatrixWithContext(ResourceMan.Context pThemeContext, MatrixLayer pLayer)
	{
		// entriesByTheme is created by the first LoadLayerMatricesForThemes call, so lookups need
		// that call to have run first.
		return GetLayerMatrix(pThemeContext, ref entriesByTheme[(int)pLayer]);
	}

	public List<TrackLayerMatrix> GetAllMatricesWithContext(ResourceMan.Context pThemeContext)
	{
		List<TrackLayerMatrix>	retMatrices = new List<TrackLayerMatrix>();

		for(int matrixLayerIdx=0;matrixLayerIdx<entriesByTheme.Length;++matrixLayerIdx)
		{
			TrackLayerMatrix matrix = GetMatrixWithContext(pThemeContext, (MatrixLayer)matrixLayerIdx);
			if(matrix != null)
			{
				retMatrices.Add(matrix);
			}
		}

		return retMatrices;
	}
	
	public bool	AreMatricesLoadedForContext(ResourceMan.Context pThemeContext)
	{
		for(int matrixLayerIdx=0;matrixLayerIdx<entriesByTheme.Length;++matrixLayerIdx)
		{
			TrackLayerMatrix matrix = GetMatrixWithContext(pThemeContext, (MatrixLayer)matrixLayerIdx);
			// An entry that is still loading holds a null matrix, and GetLayerMatrix returns it
			// without trying other themes, so layers that are still loading also count as not
			// loaded.
			if(matrix == null)
			{
				return false;
			}
		}

		return true;
	}

	public void RunValidation()
	{
		for(int entryLayerIdx=0;entryLayerIdx<entriesByTheme.Length;++entryLayerIdx)
		{
			foreach(KeyValuePair<string,Entry> entry in entriesByTheme[entryLayerIdx])
			{
				entry.Value.ValidateForActiveThemeContexts();
			}
		}
	}

	bool TryGetLayerMatrixEntry(string pTheme, MatrixLayer pLayer, out Entry pMatrixEntry)
	{
		return (entriesByTheme[(int)pLayer].TryGetValue(pTheme, out pMatrixEntry));
	}

	TrackLayerMatrix GetLayerMatrix(ResourceMan.Context pThemeContext, ref Dictionary<string, Entry> pMatrices)
	{
		Entry	matrixEntry;
		int count = pThemeContext.count;
		// Searches from the last theme down to the first, so later themes win: for a context
		// [base, winter], an entry under winter is returned before one under base.
		while (--count >= 0)
		{
			if(pMatrices.TryGetValue(pThemeContext[count], out matrixEntry))
			{
				return matrixEntry.matrix;
			}
		}

		return null;
	}

	public List<TrackLayerMatrix>	GetAllLayerMatrices()
	{
		List<TrackLayerMatrix> matrices = new List<TrackLayerMatrix>();
		for(int i =0; i < entriesByTheme.Length; ++i)
		{
			foreach(var template in entriesByTheme[i])
			{
				// Can add nulls for matrices whose load has not yet finished.
				matrices.Add(template.Value.matrix);
			}
		}
		return matrices;
	}

	public List<Entry> GetAllEntries()
	{
		List<Entry> matrixEntries = new List<Entry>();

		// Unlike the other accessors, this one works before any load and returns an empty list.
		if(entriesByTheme != null)
		{
			for(int i =0; i < entriesByTheme.Length; ++i)
			{
				foreach(var template in entriesByTheme[i])
				{
					matrixEntries.Add(template.Value);
				}
			}
		}

		return matrixEntries;
	}

	private IEnumerator LoadMatrix(Entry pEntryToPopulate, 
	                               string pMatrixPath, 
	                               IList<ResourceMan.Context> pLoadForThemes, 
	                               ResourceMan.Context pMatrixThemeContext, 
	                               Dictionary<string, TrackNodePool> pTrackPool,
	                               YieldTimer pYieldTimer)
	{
		// The first MoveNext only yields, so the resource request starts on the second step of
		// this job.
		yield return null;

		IResourceAdapterRequest			dataRequest		= ResourceMan.ResMan.Instance.LoadObjectWithThemeAsync(pEntryToPopulate.theme, pMatrixPath, typeof(TrackLayerMatrixData));
		while(!dataRequest.IsDone() )
		{
			pYieldTimer.ForceYield();
			yield return null;
			pYieldTimer.ResumedFromYield();
		}
		
		// Casting through object avoids needing a direct conversion from the adapter's asset type.
		TrackLayerMatrixData 	matrixData		= (TrackLayerMatrixData)(object)dataRequest.Asset;
		matrixData.RunValidation();

		// Create gameobject and initialize it
		TrackLayerMatrix matrixInstance = new GameObject(ResourceMan.ResMan.PrettyAssetName(pMatrixPath)).AddComponent<TrackLayerMatrix>();
		// Groups matrix objects under a child transform named after their theme.
		matrixInstance.transform.parent = Transform_FindOrCreateChildTransform.FindOrCreateChildTransform(transform, pEntryToPopulate.theme);
		IEnumerator matrixInitJob = matrixInstance.SetData(
			pMatrixThemeContext
			,pLoadForThemes
			,matrixData
			,pTrackPool
			,decorationlevel
			,pYieldTimer );
		
		// Each step of SetData yields one frame here, and its Current value is discarded.
		while(matrixInitJob.MoveNext())
		{
			yield return null;
			pYieldTimer.ResumedFromYield();
		}

		// The matrix is assigned only after SetData has finished, so until then lookups find the
		// entry with a null matrix.
		pEntryToPopulate.matrix = matrixInstance;
	}
	
	public IEnumerator LoadLayerMatricesForThemes(IList<ResourceMan.Context> pLoadForThemes, 
	                                              Dictionary<string, TrackNodePool> pTrackPool, 
	                                                   YieldTimer pYieldTimer,
	                                                   Action<float> pOnProgress = null)
	{
		if( entriesByTheme == null )
		{
			entriesByTheme = new Dictionary<string, Entry>[trackLayerMatrixPaths.Length];
			for(int i=0;i<entriesByTheme.Length;++i)
				entriesByTheme[i] = new Dictionary<string, Entry>();
		}

		List<IEnumerator> pendingLoads = new List<IEnumerator>();
		// Load TrackLayerMatrixAsset for each needed theme --------------------------------
		for(int matrixLayerIdx=0;matrixLayerIdx<trackLayerMatrixPaths.Length;++matrixLayerIdx)
		{
			string trackLayerPath = trackLayerMatrixPaths[matrixLayerIdx];
			MatrixLayer matrixLayer = (MatrixLayer)matrixLayerIdx;

			for(int themeContextIdx=0;themeContextIdx<pLoadForThemes.Count;++themeContextIdx)
			{
				// Resolves to the last theme in the context that has the file; null means no theme
				// in the context provides it.
				string theme = FindThemeForAssetPath(pLoadForThemes[themeContextIdx], trackLayerPath);
				
				if( theme == null )
				{
					Debug.LogError(string.Format("TrackBuilder could not load TrackLayerMatrixData at path: {0} with ThemeContext: {1}\n"
					                             ,trackLayerPath
					                             ,pLoadForThemes[themeContextIdx]), gameObject);
					continue;
				}

				Entry entry;
				// Entries are keyed by theme rather than context, so two contexts that resolve to
				// the same theme share one load. The second context only adds a reference, and
				// LoadMatrix receives the first context.
				if( !TryGetLayerMatrixEntry(theme, matrixLayer, out entry) )
				{
					entry = new Entry()
					{
						matrixLayer = matrixLayer,
						theme = theme,
						matrix = null,
						themeContextReferences = new List<Context>(){pLoadForThemes[themeContextIdx]}
					};

					entriesByTheme[(int)matrixLayer].Add(theme, entry);
					pendingLoads.Add(LoadMatrix(entry, trackLayerPath, pLoadForThemes, pLoadForThemes[themeContextIdx], pTrackPool, pYieldTimer));
				}
				else
				{
					entry.themeContextReferences.Add(pLoadForThemes[themeContextIdx]);
				}
			}
		}

		// start jobs
		int totalJobs = pendingLoads.Count;
		while (pendingLoads.Count > 0)
		{
			// At most 1 job (realtime) or 20 jobs advance per pass. The loop runs backwards so
			// RemoveAt does not shift indices not yet visited. With 30 pending jobs, indices 29
			// down to 10 advance in a pass.
			int jobsPerYield = pYieldTimer.IsRealtime ? 1 : 20;
			for (int i = pendingLoads.Count - 1; i >= 0; --i)
			{
				if (!pendingLoads[i].MoveNext())
				{
					pendingLoads.RemoveAt(i);
				}
				
				// The budget is used whether or not the job finished.
				if (--jobsPerYield <= 0)
				{
					break;
				}
			}
			
			if (pOnProgress != null)
			{
				// Gives the fraction of finished jobs: 8 total with 2 left gives 0.75. With zero
				// jobs this loop never runs, so there is no division by zero.
				var progress = (float)(totalJobs - pendingLoads.Count) / totalJobs;
				pOnProgress(progress);
			}

			// If the timer allows, the next pass runs in the same frame.
			if (pYieldTimer.ShouldYield())
			{
				yield return new WaitForSeconds(0.0f);
				pYieldTimer.ResumedFromYield();
			}
		}
	}

	public IEnumerator UnloadLayerMatricesForThemes(IList<ResourceMan.Context> pThemeContexts, YieldTimer pTimer, Action<float> pOnProgress = null)
	{
		yield return null;
		// Cleanup TrackLayerMatrix
		List<Entry>		matricesToDestroy	= new List<Entry>();
		List<Entry>		allMatrices			= GetAllEntries();
		for(int matrixIdx=0;matrixIdx<allMatrices.Count;++matrixIdx)
		{
			Entry		matrixEntry		= allMatrices[matrixIdx];
			for(int themeContextIdx=0;themeContextIdx<pThemeContexts.Count;++themeContextIdx)
			{
				ResourceMan.Context	unloadThemeContext	= pThemeContexts[themeContextIdx];

				// Removes one reference per listed context, starting from the latest copy.
				int	refIdx	= matrixEntry.themeContextReferences.LastIndexOf(unloadThemeContext);
				if( refIdx != -1 )
				{

					matrixEntry.themeContextReferences.RemoveAt(refIdx);
					if( matrixEntry.themeContextReferences.Count == 0 )
					{
						matricesToDestroy.Add(matrixEntry);
						// The entry leaves the lookup dictionary at once, while its GameObject is
						// destroyed later, one per frame.
						entriesByTheme[(int)matrixEntry.matrixLayer].Remove(matrixEntry.theme);
					}
				}
			}
		}

		for(int i=0;i<matricesToDestroy.Count;++i)
		{
			GameObject.Destroy(matricesToDestroy[i].matrix.gameObject);
			
			pTimer.ForceYield();
			yield return null;
		}
	}

	public	IEnumerator	BuildPoolRequirements(float pMaxViewableDistance, float pMaxObjectDistance, float pSampleStepSize, YieldTimer pYieldTimer, Action<float> pOnProgressReport = null)
	{
		List<TrackLayerMatrix>	matrices	= new List<TrackLayerMatrix>();
		for(int matrixLayerIdx=0;matrixLayerIdx<entriesByTheme.Length;++matrixLayerIdx)
		{
			foreach(KeyValuePair<string,Entry> entry in entriesByTheme[matrixLayerIdx])
			{
				TrackLayerMatrix	matrix	= entry.Value.matrix;
				// Skips matrices already built; every entry here must already hold a loaded
				// matrix.
				if( !matrix.AreAssetRequirementsBuilt() )
				{
					matrices.Add(matrix);
				}
			}
		}

		// Here we just catch and forward. No need to analyse results.
		for(int matrixIdx=0;matrixIdx<matrices.Count;++matrixIdx)
		{
			IEnumerator buildJob = matrices[matrixIdx].BuildPoolRequirements(decorationlevel
				                                                             ,pMaxViewableDistance
			                                                                 ,pMaxObjectDistance
				                                                             ,pSampleStepSize
			                                                                 ,pYieldTimer
				                                                             ,(float progress) =>
                                                                            { 
																                if (pOnProgressReport != null) 
															                    {
                                                                                    // The callback runs during buildJob.MoveNext while
                                                                                    // matrixIdx is still the current index: with 4
                                                                                    // matrices, index 1 at 0.5 progress reports 1.5 / 4
                                                                                    // = 0.375.
                                                                                    pOnProgressReport((float)(matrixIdx + progress) / (float)matrices.Count);
                                                                                }
			                                                                 });
			
			while(buildJob.MoveNext())
			{
				if( pYieldTimer.ShouldYield() )
				{
					// Steps the build runs between timer checks happen in the same frame, and
					// their yielded values are dropped.
					yield return buildJob.Current;
					pYieldTimer.ResumedFromYield();
				}
			}
		}
	}

	private string FindThemeForAssetPath(ResourceMan.Context pThemeContext, string pPath)
	{
		// Uses the same last-to-first order as GetLayerMatrix, but tests for the file through
		// ResMan instead of for a loaded entry.
		int count = pThemeContext.count;
		while (--count >= 0)
		{
			if(ResourceMan.ResMan.Instance.HasFile(pThemeContext[count], pPath))
			{
				return pThemeContext[count];
			}
		}

		return null;
	}
};
