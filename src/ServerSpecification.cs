namespace BelneLia.AlroNo
{
    /// <summary>
    /// Holds the specifications an OPC server can implement.
    /// </summary>
    public class ServerSpecification
    {
        /// <summary>
        /// Creates a new server specification.
        /// </summary>
        public ServerSpecification()
        {
        }

        /// <summary>
        /// The specification a server implements.
        /// </summary>
        public enum Specification
        {
            /// <summary>
            /// The specification names below pair a family with a version, e.g. COM_DA_30 for COM
            /// DA 3.0.
            /// </summary>
            COM_AE_10,
            COM_BATCH_10,
            COM_BATCH_20,
            COM_DA_10,
            COM_DA_20,
            COM_DA_30,
            COM_DX_10,
            COM_HDA_10,
            UA10,
            XML_DA_10
        }//end Specification
    }//end ServerSpecification
}
