namespace MDDAnalysisComponent.Garvevex.LTLModelChecking
{
    /// <summary>
    /// The methods that will be used .
    /// </summary>
    public enum Methods
    {
        /// <summary>
        /// No particular method will be used.
        /// </summary>
        Saturate = 0,
        /// <summary>
        /// The SatFire operation will transition replace the 
        /// Saturate operation.
        /// </summary>
        SatFire,
        /// <summary>
        /// The SatRecFire operation will replace the 
        /// Saturate and SatFire operations.
        /// </summary>
        SatRecFire,
        /// <summary>
        /// The the circle detection will be used after 
        /// SatRecFire.
        /// </summary>
        DetectCircles,
        /// <summary>
        /// One step of the circle detection.
        /// </summary>
        DoStep,
    }
}
