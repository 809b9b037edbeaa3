/*
 * Exception carrying one fixed resource message and no inner exception.
 */
using BioWes.DataLayer.Resources;

namespace BioWes.DataLayer.Client {
	public class DuplicateValueTemplateKeyException : DataLayerException {
		public DuplicateValueTemplateKeyException() : base( Messages.ValueTemplateCollection_CannotHaveTwoItemsWithSameName ) {
		}
	}
}
