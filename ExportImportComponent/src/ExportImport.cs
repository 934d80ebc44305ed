/*
 * Hooks the import feature into the host: initialization keeps the app descriptor for the import
 * helpers and adds one Import menu item.
 */
using PetriTool;
using PetriNetBase;
using ExportImportComponent.Import;

namespace ExportImportComponent
{
    [IncludeInPublicRelease(true), AddinAuthor("Alex Sample"), MenuItemName("Export-import Plugin")]
    public class ExportImport : IPDNPlugin
    {
        public void Initialize(PDNAppDescriptor appDescriptor)
        {
            ImportHelper.AppDescriptor = appDescriptor;
            appDescriptor.AddPluginMenuItem("Import\\From .net file", FromNetFile.Import);
        }
    }
}
