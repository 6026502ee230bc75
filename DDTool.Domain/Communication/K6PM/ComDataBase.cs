namespace DDTool.Domain.Communication.K6PM
{
    /// <summary>
    /// Data read from a K6PM about one of its sensors.
    /// </summary>
    public abstract class ComDataBase
    {
        protected ComDataBase(string devNo)
        {
            DevNo = devNo;
        }

        /// <summary>
        /// The id of the K6pm the data belongs to.
        /// </summary>
        public string DevNo { get; }
    }
}
