using DevExpress.XtraVerticalGrid;
using draraLix.ApplicationFramework4.Face;
using draraLix.ComponentModel;
using System;
using draraLix.ApplicationFramework4.Face.Dx.Resources;

namespace draraLix.ApplicationFramework4.Face.Dx {
	/// <summary>
	/// Custom Dx property grid.
	/// </summary>
	public class DxPropertyGrid : PropertyGridControl, IWindow, IControlOwner, IPropertyGrid, IUniqueId, IUniqueId<Guid> {
		/// <summary>
		/// A fixed identifier shared by every instance, so the window is recognised as the same
		/// tool window across instances.
		/// </summary>
		private static readonly Guid _uniqueId = new Guid(0x649596d5, 0xf727, 0x4724, 0x87, 0xb3, 0xe9, 0x1f, 0xeb, 0x88, 0x0c, 0x2f);

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public DxPropertyGrid() {
		}

		/// <summary>
		/// <see cref="IWindow.Docking"/>
		/// </summary>
		public WindowDocking Docking {
			// Auto docking leaves placement to the host.
			get { return WindowDocking.Auto; }
		}

		/// <summary>
		/// <see cref="IWindow.Title"/>
		/// </summary>
		public string Title {
			get { return Messages.PropertyWindow_Title; }
		}

		/// <summary>
		/// <see cref="IControlOwner.Control"/>
		/// </summary>
		public object Control { get { return this; } }

		/// <inheritdoc />
		public new object SelectedObject {
			get { return base.SelectedObject; }
			set {
				base.SelectedObject = value;
                // See http://www.devexpress.com/Support/Center/p/Q272901.aspx
                this.RetrieveFields();
			}
		}

		/// <summary>
		/// Returns the same Guid, boxed, for callers that use the non-generic interface.
		/// </summary>
		object IUniqueId.UniqueId {
			get { return _uniqueId; }
		}

		/// <summary>
		/// Unique Id of this instance.
		/// </summary>
		public Guid UniqueId {
			get { return _uniqueId; }
		}
	}
}
