using UnityEngine;

/// <summary>
/// Script used for pulsating (scaling) GameObjects
/// </summary>
public class Pulsator : MonoBehaviour 
{
		private bool m_initialized = false;
		private	bool m_isPulsating = false;
		private	Transform m_transform;
		private	Vector3 m_originalScale;
		private	Vector3 m_targetScale;
		private float m_startTime;
		private	float m_endTime;
		private float m_halfPulseDuration;
	
		/**
		 * Whether or not to start pulsating (scaling) the object automatically
		 * when the script awakes
		 */
		public bool m_startAutomatically;
	
		/**
		 * Whether or not the colors of the NGUI widgets should be animated
		 * along with the transforms
		 */
		public bool m_pulsateColors;
	
		/**
		 * Pulsate Alpha Channel
		 */
		public bool m_pulsateAlphaChannel = true;
	
		/**
		 * Whether or not to provide the code the original colors instead
		 * of having the original colors retrieved automatically. The source
		 * of the original color can be found in the Pulsate method of this script
		 */
		public bool m_manualOriginalColors;
	
		/**
		 * What kind of pulsate pattern to have when the object pulsates
		 * one shot vs. loop
		 */
		public PulseStyle m_style;
	
		/**
		 * The number of times the object should pulsate if the PulseStyle is
		 * set to one shot
		 */
		public int m_numberOfPulses;
	
		/**
		 * The number of seconds for a pulse. The pulse goes from the original
		 * scale to the max scale and then from the max scale back to the
		 * original scale.
		 */
		public float m_secondsPerPulse;
	
		/**
		 * This is the scale that the object should reach when it is scaled,
		 * given per axis as a multiple of the object's original scale.
		 */
		public Vector3 m_maxScale;
	
		/**
		 * The widgets of the object should its colors continually change over the
		 * pulsate
		 */
		public UIWidget[] m_widgets;
	
		/**
		 * The color that the widgets should change to
		 */
		public Color[] m_colors; 
	
		/**
		 * The colors that the widgets originally started with (prior to pulsating)
		 */
		public Color[] m_originalColors;
	
		/**
		 * GameObject that should receive notification when the pulsation is
		 * completed
		 */
		public GameObject m_notificationTarget;
		
		/**
		 * The message to send to the notification target when the pulsation is
		 * completed
		 */
		public string m_notificationMessage;
	
    /**
     * Awake is called once and only once during the lifetime of the script
     * instance.
     */
    private void Awake() 
    {
        
        if(false == this.m_initialized) 
        {
            this.Initialize();
        }
        
        if(this.m_startAutomatically) 
        {
            this.Pulsate();
        }
		
    }
    
    /**
     * Initialize the script by setting up the properties
     */
    private void Initialize() 
    {
        
        this.m_initialized = true;
        this.m_transform = this.transform;
        // A pulse goes out and back, so PingPong runs over half the duration. For example, 2 s per
        // pulse means 1 s growing and 1 s shrinking.
        this.m_halfPulseDuration = this.m_secondsPerPulse / 2.0f;
        // Color pulsing stays off unless both widgets and colors are non-empty. m_colors, and a
        // manual m_originalColors, must have at least as many entries as m_widgets, since both are
        // indexed per widget.
        this.m_pulsateColors = this.m_pulsateColors && null != this.m_widgets && 0 < this.m_widgets.Length && null != this.m_colors && 0 < this.m_colors.Length;
        
		if (this.m_pulsateColors) 
		{
	        if (false == this.m_manualOriginalColors) 
	        {
	            this.m_originalColors = new Color[this.m_widgets.Length];
	        }	
		}
		
    }
    
    /**
     * Pulsate
     * 
     * Starts the pulset
     *
     */
    public void Pulsate() 
    {
        
        if(false == this.m_initialized) 
        {   
            this.Initialize();
        }
        
        // The scale is captured on every call, so calling Pulsate mid-pulse takes the current
        // enlarged scale as the new original.
        this.m_originalScale = this.m_transform.localScale;
        // The target is a per-axis multiply. For example, original (2,2,1) times max (1.5,1.5,1)
        // gives (3,3,1).
        this.m_targetScale = new Vector3(this.m_originalScale.x * this.m_maxScale.x, this.m_originalScale.y * this.m_maxScale.y, this.m_originalScale.z * this.m_maxScale.z);
        
        this.m_startTime = Time.time;
        // Only OneShot uses this. For example, 3 pulses at 0.5 s end 1.5 s after the start.
        this.m_endTime = Time.time + (this.m_secondsPerPulse * this.m_numberOfPulses);
        
        if(this.m_pulsateColors && false == this.m_manualOriginalColors) 
        {
            for(int i = 0, count = this.m_widgets.Length; i < count; ++i) 
            {
                this.m_originalColors[i] = this.m_widgets[i].color; 
            }
        }
        
        this.m_isPulsating = true;
    }
    
    /**
     * IsPulsating
     * 
     * Determines whether or not the gameobject is pulsating
     * 
     * Return true if IsPulsating, false otherwise
     * */
    public bool IsPulsating() 
    {
        return this.m_isPulsating;
    }
    
    /**
     * StopPulsating
     *
     * Stops the pulsating and sets the scale of the object back to its original
     * value as lerping tends to inaccurately reset the scale
     */
    public void StopPulsating() 
    {
        
        // Initializing here lets StopPulsating run even before Awake has set up the transform.
        if(false == this.m_initialized) 
        {
            this.Initialize();
        }
        
        if(false == this.m_isPulsating) 
        {
            return;
        }
        
        this.m_isPulsating = false;
        // Restores the exact stored scale, since stopping leaves the lerp mid-cycle.
        this.m_transform.localScale = this.m_originalScale;
        
        if(this.m_pulsateColors) 
        {
            for(int i = 0, count = this.m_widgets.Length; i < count; ++i) 
            {
                this.m_widgets[i].color = this.m_originalColors[i];
            }
        }
        
    }
    
    /**
     * Update is called every frame, if the MonoBehaviour is enabled.
     * 
     * Pulsates the object by lerping from the original scale to the
     * new scale based on a pingpong cycle based on the time.
     */
    public void Update() 
    {
        
        if(!this.m_isPulsating) 
        {
            return;
        }
			
        // Only OneShot ends by itself and sends the message. Loop runs until StopPulsating is
        // called.
        if(PulseStyle.OneShot == this.m_style && Time.time >= this.m_endTime)
        {
            this.StopPulsating();
            
            if(null != this.m_notificationTarget) 
            {
                this.m_notificationTarget.SendMessage(this.m_notificationMessage);
            }	
            
            return;
        }
        
        float time = Time.time - this.m_startTime;
        float pingpong = Mathf.PingPong(time, this.m_halfPulseDuration) / this.m_halfPulseDuration;
        
        this.m_transform.localScale = Vector3.Lerp(this.m_originalScale, this.m_targetScale, pingpong);
        
        if(this.m_pulsateColors) 
        {
            for(int i = 0, count = this.m_widgets.Length; i < count; ++i) 
            {
                Color newColor = Color.Lerp(this.m_originalColors[i], m_colors[i], pingpong);
                // The widget keeps its current alpha, and only RGB follows the pulse.
                if (!m_pulsateAlphaChannel)
                { 
                   newColor.a = m_widgets[i].color.a; 
                }
                this.m_widgets[i].color = newColor;
            }
        }	
		
    }
    
    /**
     * PulseStyle
     * 
     * A type to determine the amount of times to pulsate: once vs. continually looping
     */
    public enum PulseStyle 
    {
        OneShot,
        Loop
    }
}
