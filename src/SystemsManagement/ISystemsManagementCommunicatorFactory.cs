/*
 * Declares a factory that builds a Systems Management communicator from the message service and
 * the service settings.
 */
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.Shared.Service;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement
{
    internal interface ISystemsManagementCommunicatorFactory
    {
        ISystemsManagementCommunicator CreateSystemsManagementCommunicator(MessageService messageService, IServiceSettings serviceSettings);
    }
}
