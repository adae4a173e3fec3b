using System.Data;

namespace JalviBex
{
    /// <summary>
    /// The saved server addresses, one row an address, stored by StateMachine as XML.
    /// </summary>
    public class ServerLocationsDataSet : DataSet
    {
        private DataTable _ServerAddresses;

        public ServerLocationsDataSet()
        {
            DataSetName = "ServerLocationsDataSet";
            _ServerAddresses = Tables.Add("ServerAddresses");
            _ServerAddresses.Columns.Add("Address", typeof(string));
        }

        public DataTable ServerAddresses
        {
            get { return _ServerAddresses; }
        }
    }
}
