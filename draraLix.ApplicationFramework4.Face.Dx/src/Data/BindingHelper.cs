/*
 * Creates WinForms Binding objects between controls and a data source property, taking the
 * property name either as a string or from a lambda through ExpressionHelper. BindingOptions holds
 * two groups of flags: how the data source is updated, and whether an "<Property>Enabled" property
 * on the source is also bound to the control's Enabled. Each group may hold at most one flag. An
 * empty group falls back to DefaultOptions. For LookUpEdit and GridLookUpEdit bound to an object
 * derived from DevExpress.Xpo.XPBaseObject, the data member gets a '!' appended.
 */
namespace draraLix.ApplicationFramework4.Face.Dx.Data
{
    using System;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Windows.Forms;
    using draraLix.Linq.Expression;
    using DevExpress.XtraEditors;


    public static class BindingHelper
    {
        /// <summary>
        /// Selects the data-source update group of flags; ValidateOptions and
        /// GetDataSourceUpdateMode work only on this part.
        /// </summary>
        private const BindingOptions DataSourceUpdateMask = BindingOptions.DataSourceUpdateOnValidation
                                                          | BindingOptions.DataSourceUpdateOnPropertyChanged
                                                          | BindingOptions.DataSourceUpdateNever;

        /// <summary>
        /// Selects the enabler group of flags: allow or forbid the extra Enabled binding.
        /// </summary>
        private const BindingOptions EnablerMask = BindingOptions.AllowEnabler | BindingOptions.ForbidEnabler;

        private const BindingOptions DefaultEnabler = BindingOptions.AllowEnabler;

        private const BindingOptions DefaultDataSourceUpdate = BindingOptions.DataSourceUpdateOnValidation;

        public static BindingOptions DefaultOptions
        {
            get { return _defaultOptions; }
            // The new value is validated, then each empty group is filled. For example, setting
            // only DataSourceUpdateNever stores DataSourceUpdateNever | AllowEnabler, so
            // _defaultOptions always has both groups set.
            set
            {
                ValidateOptions(value);
                if ((value & DataSourceUpdateMask) == 0)
                    value |= BindingOptions.DataSourceUpdateOnValidation;
                if ((value & EnablerMask) == 0)
                    value |= BindingOptions.AllowEnabler;
                _defaultOptions = value;
            }
        }

        private static BindingOptions _defaultOptions = BindingOptions.DataSourceUpdateOnValidation
                                                      | BindingOptions.AllowEnabler;


        private static bool IsXpo(object o)
        {
            bool result = false;
            // The type chain is matched by full name string and walked up to object, so no
            // reference to the Xpo types is needed.
            for (Type t = o.GetType(); t != typeof(object); t = t.BaseType)
                if (t.FullName.Equals("DevExpress.Xpo.XPBaseObject", StringComparison.Ordinal))
                {
                    result = true;
                    break;
                }
            return result;
        }

        private static void ValidateOptions(BindingOptions options)
        {
            // Inside each group only none or a single flag passes; OnValidation |
            // OnPropertyChanged, for example, reaches default and throws
            // ArgumentOutOfRangeException.
            switch (options & DataSourceUpdateMask)
            {
                case BindingOptions.None:
                case BindingOptions.DataSourceUpdateNever:
                case BindingOptions.DataSourceUpdateOnPropertyChanged:
                case BindingOptions.DataSourceUpdateOnValidation:
                    break;
                default:
                    throw new ArgumentOutOfRangeException("options");
            }

            switch (options & EnablerMask)
            {
                case BindingOptions.None:
                case BindingOptions.AllowEnabler:
                case BindingOptions.ForbidEnabler:
                    break;
                default:
                    throw new ArgumentOutOfRangeException("options");
            }
        }

        private static DataSourceUpdateMode GetDataSourceUpdateMode(BindingOptions options)
        {
            var dsu = options & DataSourceUpdateMask;
            // An empty update group takes the default's group. Never and OnPropertyChanged map to
            // their modes; everything else ends in OnValidation.
            if (dsu == 0)
                dsu = _defaultOptions & DataSourceUpdateMask; // apply default options

            if (dsu == BindingOptions.DataSourceUpdateNever)
                return DataSourceUpdateMode.Never;
            if (dsu == BindingOptions.DataSourceUpdateOnPropertyChanged)
                return DataSourceUpdateMode.OnPropertyChanged;
            return DataSourceUpdateMode.OnValidation;
        }

        private static bool IsEnablerAllowed(BindingOptions options)
        {
            var allow = options & EnablerMask;
            if (allow == 0)
                allow = _defaultOptions & EnablerMask; // apply default options
            // An empty group takes the default's group, which the DefaultOptions setter keeps
            // non-empty. ForbidEnabler alone yields false.
            return (allow & BindingOptions.AllowEnabler) != 0;
        }


        /// <summary>
        /// Создаёт объект Binding, не добавляя его контрол.
        /// </summary>
        public static Binding CreateBindingCore(Control control, string controlPropertyName,
                                                object dataSource, string dataMember,
                                                DataSourceUpdateMode dataSourceUpdateMode)
        {
            // The '!' suffix is added only when both conditions hold: one of the two lookup
            // editors and an XPO data source.
            if (control is LookUpEdit || control is GridLookUpEdit)
                if (IsXpo(dataSource))
                    dataMember += '!';
            // Formatting is enabled on every binding made here.
            var result = new Binding(controlPropertyName, dataSource, dataMember, true, dataSourceUpdateMode);
            return result;
        }

        /// <summary>
        /// Создаёт объект Binding, не добавляя его контроду.
        /// </summary>
        public static Binding CreateBinding<T>(Control control, string controlPropertyName,
                                               object dataSource, Expression<Func<T, object>> expression,
                                               DataSourceUpdateMode dataSourceUpdateMode)
        {
            var dataMember = ExpressionHelper.GetPropertyName(expression);
            var result = CreateBindingCore(control, controlPropertyName, dataSource, dataMember,
                                           dataSourceUpdateMode);
            return result;
        }

        /// <summary>
        /// Добавляет объект привязки и создаёт привязку Enabled, если найдено совпадение.
        /// </summary>
        public static Binding AddBindingCore(Control control, string controlPropertyName,
                                             object dataSource, string dataMember, BindingOptions options)
        {
            // The main binding is added first. The Enabled binding follows only if allowed and
            // only if the property exists, and it uses the same update mode.
            var dataSourceUpdateMode = GetDataSourceUpdateMode(options);
            var binding = CreateBindingCore(control, controlPropertyName, dataSource, dataMember, dataSourceUpdateMode);
            control.DataBindings.Add(binding);

            if (IsEnablerAllowed(options))
            {
                // For example, data member "Name" looks for a public property "NameEnabled" on the
                // data source's runtime type and binds it to the control's Enabled.
                dataMember += "Enabled";
                if (dataSource.GetType().GetProperty(dataMember) != null)
                {
                    var enabler = CreateBindingCore(control, "Enabled", dataSource,
                                                    dataMember, dataSourceUpdateMode);
                    control.DataBindings.Add(enabler);
                }
            }
            return binding;
        }

        public static Binding AddBinding<T>(Control control, string controlPropertyName,
                                            object dataSource, Expression<Func<T, object>> expression,
                                            BindingOptions options)
        {
            // Options passed in are checked here. The overloads without options use
            // _defaultOptions, which the DefaultOptions setter has already validated.
            ValidateOptions(options);
            var propertyName = ExpressionHelper.GetPropertyName(expression);
            var result = AddBindingCore(control, controlPropertyName, dataSource, propertyName, options);
            return result;
        }

        public static Binding AddBinding<T>(Control control, string controlPropertyName,
                                            object dataSource, Expression<Func<T, object>> expression)
        {
            var propertyName = ExpressionHelper.GetPropertyName(expression);
            var result = AddBindingCore(control, controlPropertyName, dataSource, propertyName, _defaultOptions);
            return result;
        }


        /// <summary>
        /// BaseEdit overloads bind the editor's EditValue property, so callers give only the data
        /// source and the member.
        /// </summary>
        public static Binding AddBinding<T>(BaseEdit control, object dataSource,
                                            Expression<Func<T, object>> expression, BindingOptions options)
        {
            ValidateOptions(options);
            var propertyName = ExpressionHelper.GetPropertyName(expression);
            var result = AddBindingCore(control, "EditValue", dataSource, propertyName, options);
            return result;
        }

        public static Binding AddBinding<T>(BaseEdit control, object dataSource,
                                            Expression<Func<T, object>> expression)
        {
            var propertyName = ExpressionHelper.GetPropertyName(expression);
            var result = AddBindingCore(control, "EditValue", dataSource, propertyName, _defaultOptions);
            return result;
        }
    }
}
