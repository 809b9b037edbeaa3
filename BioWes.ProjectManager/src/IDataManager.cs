/*
 * Declares getters for reference data lists: protocol templates, protocols, experiment phases,
 * additional-info categories, file categories and value types; the alias pins ValueType to the
 * client type.
 */
using System.Collections.Generic;
using BioWes.DataLayer;
using BioWes.DataLayer.Client;
using draraLix.ApplicationFramework4;
using ValueType = BioWes.DataLayer.Client.ValueType;

namespace BioWes.ProjectManager
{
	public interface IDataManager
	{
		IEnumerable<ProtocolTemplate> GetAllProtocolTemplates();
		IEnumerable<Protocol> GetAllProtocols();
		IEnumerable<ExperimentPhase> GetAllExperimentPhases();
		IEnumerable<AdditionalInfoCategory> GetAllAdditionalInfoCategories();
		IEnumerable<FileCategory> GetAllFileCategories();
		IEnumerable<ValueType> GetAllValueTypes();
	}
}
