/*
 * Adapts the generic track layer to the game. Visualisations are looked up in the active theme's
 * data. Validation adds two checks to the base rules. It samples the player's speed range and
 * requires at least one non-ignored configuration to cover each sample. It also applies bend and
 * mirroring rules to any layer whose name contains CHICANE, in any case.
 */
using UnityEngine;

public class GameTrackLayer : TrackLayer
{
	public GameTrackLayer()
	{

	}

	/// <summary>
	/// Returns whatever the active theme returns, which is null when the identifier matches no
	/// theme enum name.
	/// </summary>
	protected override ResourceMan.Context FindTrackLayerVisualisation(string lVisualisationThemeIdentifier)
	{
		return StaticTrackServiceProvider.Get().gameController.GetActiveThemeData().FindTrackLayerVisualisation(lVisualisationThemeIdentifier);
	}

	public override void RunValidation()
	{
		// Ensure all speed ranges are covered.
		// Must be covered by at least one of the track layers.
		// This way we will be guaranteed to hit good configurations for track layers
		// throughout our speed range.

		base.RunValidation();

		float		lMinSpeed		= StaticTrackServiceProvider.Get().playerController.MinVelocity;
		float		lMaxSpeed		= StaticTrackServiceProvider.Get().playerController.MaxVelocity;

		// Steps the fraction by 0.05 from 0 while it is below 1, giving about twenty samples; with
		// min 10 and max 30 the first checked speeds are 10, 11 and 12.
		for (float lCurSpeed = 0f; lCurSpeed < 1f; lCurSpeed += 0.05f)
		{
			float	lSpeedToCheckFor		= Mathf.Lerp(lMinSpeed, lMaxSpeed, lCurSpeed);
			bool	lCheckPassed			= false;
			for (int configIndex = 0; configIndex < this.configurationCount; configIndex++)
			{
				if (GetConfiguration(configIndex).ignore)
					continue;

				bool	lLayerSpeedInRange		= GetConfiguration(configIndex).IsSpeedInRange(lSpeedToCheckFor);
				if (lLayerSpeedInRange)
					lCheckPassed		= true;
			}

			if (!lCheckPassed)
			{
				throw new ValidationException("Expected all TrackLayers to have a config for all speed ranges between:" + lMinSpeed + " and " + lMaxSpeed + " But there was no config for speed: " + lSpeedToCheckFor + " Or it is set to be ignored.", this.gameObject);
			}
		}


		// Chicane validation
		if (name.ToUpper().Contains("CHICANE"))
		{
			// The left and right checks are independent, so a name containing both words must
			// carry both bend categories.
			if (name.ToUpper().Contains("LEFT"))
			{
				if (!HasCategories(LayerCategory.RequiresBendLeft))
					throw new ValidationException("Expected Chicane left to have LayerCategory.RequiresBendLeft: " + name, this.gameObject);
			}
			if (name.ToUpper().Contains("RIGHT"))
			{
				if (!HasCategories(LayerCategory.RequiresBendRight))
					throw new ValidationException("Expected Chicane left to have LayerCategory.RequiresBendRight: " + name, this.gameObject);
			}

			// Unlike the speed check, this loop does not skip ignored configurations, so any
			// mirrorable one fails.
			for (int configIndex = 0; configIndex < this.configurationCount; configIndex++)
			{
				if (GetConfiguration(configIndex).mirrorable)
				{
					throw new ValidationException("Expected chicane configurations to not be mirrorable: " + name, this.gameObject);
				}
			}
		}
	}
}
