using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.Configuration;

namespace RvnService
{
    public class MyServiceHost : ServiceHost
    {
        // Справочная информация по использованию пользовательского узла ServiceHost см. по адресу http://go.microsoft.com/fwlink/?LinkID=165004

        /// <summary>
        /// Creates an instance of the derived MyServiceHost class.
        /// </summary>
        /// <param name="singletonInstance">Служба модели singleton.</param>
        /// <param name="baseAddresses">Описание служб, который узел предоставляет. </param>
        /// <returns>Новый экземпляр MyServiceHost.</returns>
        public MyServiceHost(object singletonInstance, params Uri[] baseAddresses)
            : base(singletonInstance, baseAddresses)
		{
		}
        /// <summary>
        /// Creates an instance of the derived MyServiceHost class.
        /// </summary>
        /// <param name="serviceType">Тип размещаемого объекта.</param>
        /// <param name="baseAddresses">Описание служб, который узел предоставляет. </param>
        /// <returns>Новый экземпляр MyServiceHost.</returns>
        public MyServiceHost(Type serviceType, params Uri[] baseAddresses)
            : base(serviceType, baseAddresses)
		{
		}

        /// <summary>
        /// Виртульный метод, переопределенный для нахождения app.config не в стандартной директории.
        /// </summary>
        protected override void ApplyConfiguration()
        {
            // ServiceHost calls this from its base constructor, before this class's constructor
            // body runs, so it must not use fields set there. The runtime type's assembly is used,
            // e.g. RvnService.dll gives RvnService.dll.config.
            string basePath = this.GetType().Assembly.Location;
            var configFilePath = basePath + ".config";

            if (string.IsNullOrEmpty(configFilePath) || !File.Exists(configFilePath))
            {
                // With no file beside the assembly, fall back to the standard lookup in the host
                // process's own config.
                base.ApplyConfiguration();
                return;
            }

            LoadConfigFromCustomLocation(configFilePath);
        }

        /// <summary>
        /// Обход метода базового класса, не умеющего работать с нестандартным расположением файла конфигурации.
        /// </summary>
        /// <param name="configFilePath">Путь файла конфигурации</param>
        private void LoadConfigFromCustomLocation(string configFilePath)
        {
            var configMap = new ExeConfigurationFileMap
            {
                ExeConfigFilename = configFilePath
            };
            var configuration = ConfigurationManager.OpenMappedExeConfiguration(
                configMap, ConfigurationUserLevel.None);
            ServiceModelSectionGroup serviceModelSectionGroup = ServiceModelSectionGroup.GetSectionGroup(configuration);
            // The element is chosen by Description.ConfigurationName; if several share it, the
            // first is used. No match is an error, not a fallback.
            var serviceSection = serviceModelSectionGroup.Services.Services.OfType<ServiceElement>().FirstOrDefault(item => item.Name == Description.ConfigurationName);
            if (serviceSection == null)
            {
                throw new ArgumentException("ServiceElement doesn't exist in service config file.");
            }
            LoadConfigurationSection(serviceSection);
        }

    }
}
