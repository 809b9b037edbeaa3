/*
 * Ribbon tab categories keyed by name, belonging to a single Ribbon. CreateTabCategory returns the
 * existing category for a name or creates one with an automatically chosen color, the given title
 * and hidden state. Merge copies categories from another collection into this one.
 */
using System.Collections.Generic;
using System.Drawing;

using draraLix.ApplicationFramework4;
using draraLix.Collections.ObjectModel;

using AppResources = draraLix.ApplicationFramework4.Resources.Messages;

namespace draraLix.ApplicationFramework4.Face
{
	public class RibbonTabCategoryCollection : ObservableKeyedCollection<string, RibbonTabCategory>
	{
		internal Ribbon Ribbon { get; private set; }

		internal RibbonTabCategoryCollection(Ribbon owner)
		{
			this.Ribbon = owner;
		}

		public RibbonTabCategory CreateTabCategory(UIName name)
		{
			RibbonTabCategory tabCategory = null;
			// A null lookup dictionary is treated as "not found", so the category is created.
			if (base.Dictionary == null || !base.Dictionary.TryGetValue(name.Name, out tabCategory))
			{
				tabCategory = this.Ribbon.CreateTabCategory(this, name.Name);

                Color c= this.Ribbon.AutoselectTabCategoryColor(tabCategory);
				tabCategory.Color = c; 
				tabCategory.Title = name.Title;
				// New categories start hidden.
				tabCategory.Visible = false;

				this.Add(tabCategory);
			}

			return tabCategory;
		}

		internal void Merge(RibbonTabCategoryCollection srcCategories)
		{
			RibbonTabCategory mergeCategory;
			foreach (RibbonTabCategory srcCategory in srcCategories)
			{
				if (!TryGetValue(srcCategory.Name, out mergeCategory))
				{
					// Missing categories take the source's visibility and color, overriding the
					// automatic color and the hidden default.
					mergeCategory = this.CreateTabCategory(new UIName(srcCategory.Name, srcCategory.Title));
					mergeCategory.Visible = srcCategory.Visible;
					mergeCategory.Color = srcCategory.Color;
				}
				// Runs for every source category, whether its target already existed or was just
				// created.
				srcCategory.MergeInto(mergeCategory);
			}
		}

		internal void Unmerge(RibbonTabCategoryCollection srcCategories)
		{
		}

		protected override string GetKeyForItem(RibbonTabCategory item)
		{
			return item.Name;
		}
	}
}
