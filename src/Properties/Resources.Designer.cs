namespace EldaVan.Properties
{
    using System.Resources;

    /// <summary>
    /// Strongly typed access to the strings in Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                    _resourceManager = new ResourceManager("EldaVan.Properties.Resources", typeof(Resources).Assembly);
                return _resourceManager;
            }
        }

        internal static string Form1_Button2Click_Open_XML_file_describing_FDTD_simulation_material_walls
        {
            get { return ResourceManager.GetString("Form1_Button2Click_Open_XML_file_describing_FDTD_simulation_material_walls"); }
        }
    }
}
