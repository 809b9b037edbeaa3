/*
 * Exception for failures while getting objects of a given type. It formats the type into a
 * resource message and can keep the cause.
 */
using System;
using BioWes.DataLayer.Resources;

namespace BioWes.DataLayer.Client {
	public class DataLayerSelectionException:DataLayerException {
		public DataLayerSelectionException(Type selectedItemType)
			: base( String.Format( Messages.DataLayer_GettingObjectsError, selectedItemType ) ) {
		}
		public DataLayerSelectionException(Type selectedItemType, Exception innerException)
			: base( String.Format( Messages.DataLayer_GettingObjectsError, selectedItemType ), innerException ) {
		}
	}
}
