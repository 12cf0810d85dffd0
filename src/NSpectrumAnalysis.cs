using UnityEngine;

///<summary>
///	This script can be used to analyze audio frequency bands and beats
/// (which are useful for doing lip syncing, visualizations, and for
/// driving other objects such as controllers).
///</summary>

public class NSpectrumAnalysis : NGameLoopObject
{
	public delegate void BeatReturnFunction(float a_band, float a_beat);
	protected BeatReturnFunction onDetectBeat;
	
	//how your processed your channelsture will appear
	public enum SampleMode { 
		Normalize,  //bands your channelsture is mapped the open interval (0,1)
		Ceiling     //bands your channelsture is mapped to the open interval (0,1], and values greater than 1 are caped
	}

	// How many samples ( channels * 2 )
	public int channelCount = 64;
	
	// how it will "look"
	public SampleMode sampleMode = SampleMode.Normalize;

	// band ranges, ranges are for consecutive channel groups
	public float[] bandRanges;
	
	//
	//	isPercentage tells us if the band ranges are percentages {1 to 100} or explicitly {bandSum must <= channelCount}
	//
	public bool isPercentage = true;
	
	//the amount of scale the ceiling can afford
	public float scaleFactor = 1.0f; 

	//how your channelsture is muted, can tell you something important, defaults to rectangle
	public FFTWindow windowType = FFTWindow.Rectangular;

	// whether spectrum analysis beat detection should be done, best used only when necessary
	// likely best to do it for one object (not multiple objects)
	public bool beatDetect = false;
	
	//
	//	allows the user to specify beatDelta in seconds <this is a great way to save computations>
	//
	public float beatTime = 0.05f;
	
	//  a delta range to determine of a beat happened
	public float beatRange = 0.2f;
	
	//not set by Unity, retrieved
	[HideInInspector]
	public float[] rawValues;
		
	//always retrieved, not set by Unity
	[HideInInspector]
	public float[] samples;

	//
	//	Is sampling handled automatically by the system, or will you
	//	do it manually somewhere else <i.e. WebGL/MicPhone Input Source
	//
	public bool externalSampling = false;

	
	float beatDeltaTime = 0.0f;
	
	// Used to detect beats (spectrum level changes)
	// multidimensional array, [obj]:[val, max, last]
	float[][] beatCache;
	
	public override void Start(){
		
		int sampleCount = bandRanges.Length;
		rawValues = new float[sampleCount];
	
	
		// The spectrum buffer holds channelCount * 2 values, but the band loop only reads the
		// first channelCount of them.
		samples = new float[channelCount * 2];

		// Instantiate beatCache
		beatCache = new float[sampleCount][];
		
		int sum = 0;
		for (int i = 0; i < sampleCount; ++i) {
			beatCache[i] = new float[]{0.0f,0.0f,0.0f};
			if(isPercentage){
				// Percentages are turned into whole channel counts in place, e.g. 25 with 64
				// channels gives 16; a band never gets fewer than 1 channel.
				int sample = (int)((bandRanges[i] / 100f) * channelCount);
				if(sample == 0)
					sample = 1;
				bandRanges[i] = (float)sample;					
				sum += sample;

			}
			else
				sum += (int)bandRanges[i];
		}
		
		// At this point we need to ascertain if we need to
		// offset the bandRanges so that all channels are
		// used.  Any unused channels are added to the last band.
		

		if(sum < channelCount)
			bandRanges[sampleCount-1] += (channelCount - sum);
		
		NDebug.Log("Channel Bands/Available Bands:" + sum + "/"  + channelCount);


		
		base.Start();
	
	}
	
	public void SetBeatDetectionFn(BeatReturnFunction a_onDetectBeat)
	{
		onDetectBeat = a_onDetectBeat;
	}
	
	/// <summary>
	/// You can override the default behaviour of FFT analysis using
	/// the excernalSampling value.  This is good for doing your own
	/// sampling of the frequency domain (especially for implementing
	/// these things). If you do this, don't forget to sample the data
	/// whenever you want an analysis.  Unity's built in behaviour
	/// changes the sampling based upon the framerate.  If you fail to
	/// asample before each pass ( OnGameLoopUpdate() )
	/// then you will sample the same thing over and over again.
	/// </summary>


	public override void OnGameLoopUpdate(){
		
		if(!externalSampling)
			AudioListener.GetSpectrumData(samples,  1 , windowType);
		

		
		// Process
		float average = 0.0f;

		// The timer only advances when beatDetect is set, so with it off doesBeat never becomes
		// true.
		if(beatDetect){
			beatDeltaTime += Time.deltaTime;
		}
	
		
		bool doesBeat = false;
		
		// Compute beat delta
		if(beatDeltaTime > beatTime)
		{
			doesBeat = true;
			beatDeltaTime = 0;
		}
	
		
		// The j < channelCount check stops the loop once all channels are used, so later bands
		// keep their previous values.
		for(int i = 0, j = 0; i < bandRanges.Length && j < channelCount; i++)
		{
			int bandCount = (int)bandRanges[i];
			average = 0.0f;
	
			//reset average
			
			int k = 0;
	
		
			for(k = 0; k < bandCount; k++)
			{
				average += (samples[j++]);
			}
	
			//divide our average by the number of channels we calculated fft for
			if(sampleMode == SampleMode.Normalize)
			{
				// With a band of 0 channels k is 0 and this divides by zero.
				rawValues[i] = (float)((average) / (float)k);
			}
			else if(sampleMode == SampleMode.Ceiling)
			{
				// Ceiling mode sums without averaging, so wide bands reach the cap of 1 sooner.
				if(average > 1.0f)
					average = 1.0f;
				
				rawValues[i] = average;
			}
			
			//sets the value of the FFT function for the given band
			if(doesBeat && onDetectBeat != null)
			{
				// Compute beat
				beatCache[i][0] = beatCache[i][1];
				// The three slots form a sliding window of the last three sampled values, oldest
				// first, advanced only on beat ticks.
				beatCache[i][1] = beatCache[i][2];
				beatCache[i][2] = rawValues[i];
				
				// Is this a peak in the value?
				if(beatCache[i][0] < beatCache[i][1] &&
					beatCache[i][1] > beatCache[i][2])
				{
					float delta = beatCache[i][1] - beatCache[i][0];
					// A beat needs the middle value to rise at least beatRange above the older one
					// and fall at least beatRange to the newer one, e.g. 0.1, 0.4, 0.15 with
					// beatRange 0.2 fires with delta 0.3.
					if(delta >= beatRange && (beatCache[i][1] - beatCache[i][2]) >= beatRange)
					{
						onDetectBeat(i, delta);
					}
					
				}
			}
		}
	}
}
