using UnityEngine;

public class Visualizer : MonoBehaviour 
{
	public PackedSprite bandPrefab;
	private PackedSprite[] bands;
	private Transform[] bandTransforms;
	public NSpectrumAnalysis analyzer;	
	
	public bool mirror = false;					//Whether the visualizer should mirror the bands
	public int[] vuRanges; 						//merges red-cyan-blue-purple into less bands with more energy
	
	private Vector3 defaultScale;
	private int bandCount;
	public bool useAllBands = false;			//Whether the visualizer should use all the analyzer's values instead
	                                               //     of the merged vu.
	public float shift = 0.1f;
	public float additionScale = 1.0f;
	public float maxScale = 1.5f;
	
	public void Build()
	{
		// Mirroring doubles the bands. The first half follows the analyzer and the second half
		// copies it. Example: 4 vuRanges with mirror gives 8 bands.
		bandCount = useAllBands ? analyzer.bandRanges.Length : vuRanges.Length;		
		if ( mirror ) bandCount *= 2;
		
		bands = new PackedSprite[bandCount];
		bandTransforms = new Transform[bandCount];

		//Create the amount of bands
		float 	left = 0.0f;
		for ( int i = 0; i < bandCount; i++ )
		{
			GameObject band = NGameController.instance.InstantiateResource(
						bandPrefab.gameObject,bandPrefab.gameObject.transform.position, bandPrefab.gameObject.transform.rotation);
				// Offsets add up, so the first band sits at shift, not 0. Example: 0.1, 0.2, 0.3.
				left += shift;
				band.transform.Translate(left,0.0f,0.0f);
			
			bandTransforms[i] = band.transform;
			bands[i]= band.GetComponent("PackedSprite") as PackedSprite;
			bands[i].Hide(false);
			
			//Set it to the parent:
			bandTransforms[i].parent = transform;
			
			// Bands start flat and grow in UpdateVisuals.
			Vector3 scaleyZero = bandTransforms[i].localScale; scaleyZero.y = 0;
			bandTransforms[i].localScale = scaleyZero;
		}
		
		defaultScale = bandPrefab.gameObject.transform.localScale;
		
		//Set the master gameobject to be false:
		bandPrefab.gameObject.SetActiveRecursively(false);	
	}
	
	public void UpdateVisuals()
	{
		int analyzerIndex = 0;
		int t = mirror ? bandCount/2 : bandCount;
		
		for ( int i = 0; i < t; i++ )
		{
			float value = 0;
			// With mirror, the first half is filled right to left and its copy at t + i left to
			// right, which makes the pattern symmetric about the centre.
			int index = (mirror) ? (t-1)-i : i;
			
			// vuRanges[i] consecutive raw values are merged into band i and capped at 1.
			// analyzerIndex walks rawValues in order, so the counts must not add up to more than
			// rawValues.Length.
			if ( !useAllBands && vuRanges[i] > 1 )
			{
				//Do VU sum:
				for ( int k = 0; k < vuRanges[i]; k++ )
				{
					value += analyzer.rawValues[analyzerIndex++];
				}
				
				if ( value > 1 ) value = 1;
			}
			else
			{					
				value = analyzer.rawValues[analyzerIndex++];			
			}		
			
			//Update the scale of the visualizer:
			defaultScale = bandTransforms[index].localScale;
			// Moves 80% of the way toward the target each frame. Example: from 0 toward 1 gives
			// 0.8, then 0.96.
			defaultScale.y = Mathf.Lerp( defaultScale.y, value * additionScale, 0.8f);
			if ( defaultScale.y > maxScale )  defaultScale.y = maxScale;
			
			bandTransforms[index].localScale = defaultScale;
			
			if ( mirror )
			{
				bandTransforms[t+i].localScale = defaultScale;
			}
		}		
	}
}
