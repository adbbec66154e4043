/// <summary>
/// The criteria QueueConstructor.EnqueueTracks picks tracks and layers by, as one serialized set.
/// </summary>
[System.Serializable]
public class EndlessTrackCriteriaData
{
	/// <summary>
	/// Each Require/Exclude pair is a flag mask over the category enum, edited as flags; pairs
	/// exist for the track and for each layer kind.
	/// </summary>
	[EnumFlags(typeof(TrackCategory))]
	public TrackCategory trackCatsRequire;
	[EnumFlags(typeof(TrackCategory))]
	public TrackCategory trackCatsExclude;

	/// <summary>
	/// By default both lane-item and base-mesh layers are required; decoration and boost layers are
	/// not unless added.
	/// </summary>
	public QueueConstructor.LayerType layersRequired = QueueConstructor.LayerType.LaneItems | QueueConstructor.LayerType.BaseMeshes;

	[EnumFlags(typeof(LayerCategory))]
	public LayerCategory laneItemsRequire;
	[EnumFlags(typeof(LayerCategory))]
	public LayerCategory laneItemsExclude;
	[EnumFlags(typeof(LayerCategory))]
	public LayerCategory baseMeshesRequire;
	[EnumFlags(typeof(LayerCategory))]
	public LayerCategory baseMeshesExclude;
	[EnumFlags(typeof(LayerCategory))]
	public LayerCategory decorationsRequire;
	[EnumFlags(typeof(LayerCategory))]
	public LayerCategory decorationsExclude;
	[EnumFlags(typeof(LayerCategory))]
	public LayerCategory boostLayerRequire;
	[EnumFlags(typeof(LayerCategory))]
	public LayerCategory boostLayerExclude;

	/// <summary>
	/// Substring filters on the asset paths of the track, its lane items and its base meshes.
	/// </summary>
	public string trackPathContains;
	public string laneItemPathContains;
	public string baseMeshPathContains;

	/// <summary>
	/// Defaults to reporting any error.
	/// </summary>
	public QueueConstructor.ErrorReport errorReporting = QueueConstructor.ErrorReport.Any;
}
