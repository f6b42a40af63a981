// Stand-in for the data model of the tool this component runs in.

namespace torneTec.Veos.Libraries.DataModel
{
    public class RttService : IRttService
    {
        public double RttBaseStepSize { get; set; }
    }
}
