// Stand-in for the data model of the tool this component runs in.

namespace torneTec.Veos.Libraries.DataModel
{
    public interface ISignalConnection : ISimulationEntity
    {
        ICommunicationPackage Parent { get; }

        ISimulationObjectNullable<IInSignal> InSignalReference { get; }

        ISimulationObjectNullable<IOutSignal> OutSignalReference { get; }
    }
}
