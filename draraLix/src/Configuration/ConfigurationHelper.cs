/*
 * Applies a parameter dictionary to an object in one of three ways, and reads typed values out of
 * such dictionaries. Configure passes the dictionary to the object's own IDictionaryConfigurable
 * or IParameterConfigurable implementation. ReflectionConfigure matches each key to a property by
 * name and converts the value through a TypeConverter when needed. The private Get*Parameter cores
 * sit behind the public extension overloads and share one pattern. A missing or null entry yields
 * the default or a not-found error, and conversion or validation failures become
 * ConfigurationErrorsException through two helpers that always throw.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.CompilerServices;
using log4net;
using draraLix.Resources;

namespace draraLix.Configuration {
    public static class ConfigurationHelper {

        /// <summary>
        /// Null parameters count as having none. An object with neither interface only gets a
        /// warning, and only when a logger is given and the dictionary has at least one entry.
        /// </summary>
        public static void Configure(object o, IDictionary<string, object> parameters, ILog logger) {
            bool hasParameters = parameters != null && parameters.Count > 0;

            // Both casts are tried because an object may implement both interfaces; the dictionary
            // form takes precedence below.
            IParameterConfigurable parameterConfigurable = o as IParameterConfigurable;
            IDictionaryConfigurable dictionaryConfigurable = o as IDictionaryConfigurable;

            bool isConfigurable = parameterConfigurable != null || dictionaryConfigurable != null;

            if (!isConfigurable) {
                if (logger != null) {
                    if (hasParameters) {
                        logger.WarnFormat(Messages.ConfigurationHelper_NoInterface, o);
                    }
                }

                return;
            }

            // The dictionary interface receives the dictionary as it is, even when null or empty,
            // and the per-parameter interface is then not used.
            if (dictionaryConfigurable != null) {
                dictionaryConfigurable.Configure(parameters);
                return;
            }

            // Pairs are passed in the dictionary's enumeration order; with null parameters no
            // SetParameter call is made.
            if (parameterConfigurable != null && parameters != null) {
                foreach (KeyValuePair<string, object> parameter in parameters) {
                    parameterConfigurable.SetParameter(parameter.Key, parameter.Value);
                }
            }
        }

        /// <summary>
        /// Configures without a logger, so an object implementing neither interface is skipped silently.
        /// </summary>
        public static void Configure(object o, IDictionary<string, object> parameters) {
            Configure(o, parameters, null);
        }

        /// <summary>
        /// Always throws; NoInlining keeps this method from being inlined into the many callers
        /// that invoke it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ThrowParameterNotFound(string name) {
            throw new ConfigurationErrorsException(string.Format(Messages.ConfigurationHelper_ParamNotFound, name));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ThrowParameterInvalid(string name, Exception innerException) {
            throw new ConfigurationErrorsException(string.Format(Messages.ConfigurationHelper_ParamInvalid, name), innerException);
        }

        /// <summary>
        /// Shared core for the public Int32 overloads. hasDefault says whether defaultValue may
        /// stand in for a missing key, so a default of 0 can be told apart from having no default.
        /// </summary>
        static int GetInt32Parameter(this IDictionary<string, object> parameters, string name, int defaultValue, bool hasDefault, IntegerValidator validator) {
            object value;
            // A key mapped to null is treated the same as a missing key.
            if (!parameters.TryGetValue(name, out value) || value == null) {
                if (hasDefault) {
                    return defaultValue;
                } else {
                    ThrowParameterNotFound(name);
                }
            }

            // Failures of the four listed exception types, whether from conversion or from the
            // validator, are rewrapped as ConfigurationErrorsException naming the parameter, with
            // the cause kept as inner exception; any other exception is rethrown unchanged.
            try {
                // Convert.ToInt32 accepts numeric strings and boxed numbers. Fractional numbers
                // round to even, so 2.5 becomes 2 and 3.5 becomes 4, while the string "4.2" raises
                // FormatException.
                int result = Convert.ToInt32(value);

                if (validator != null) {
                    validator.Validate(result);
                }

                return result;
            } catch (ArgumentException x) {
                ThrowParameterInvalid(name, x);
            } catch (FormatException x) {
                ThrowParameterInvalid(name, x);
            } catch (OverflowException x) {
                ThrowParameterInvalid(name, x);
            } catch (InvalidCastException x) {
                ThrowParameterInvalid(name, x);
            } catch {
                throw;
            }

            // Never reached, because every catch above ends in a helper that always throws; C#
            // still requires a return on this path.
            return 0;
        }

        /// <summary>
        /// Uses the same lookup rules as the Int32 core, but the validator sees the raw stored
        /// object before ToString turns it into text.
        /// </summary>
        static string GetStringParameter(this IDictionary<string, object> parameters, string name, string defaultValue, bool hasDefault, ConfigurationValidatorBase validator) {
            object value;
            // Only a missing key or a null value falls back to the default; an empty string that
            // is present is returned as it is.
            if (!parameters.TryGetValue(name, out value) || value == null) {
                if (hasDefault) {
                    return defaultValue;
                } else {
                    ThrowParameterNotFound(name);
                }
            }

            try {
                if (validator != null) {
                    validator.Validate(value);
                }

                string result = value.ToString();

                return result;
            } catch (ArgumentException x) {
                ThrowParameterInvalid(name, x);
            } catch (FormatException x) {
                ThrowParameterInvalid(name, x);
            } catch (OverflowException x) {
                ThrowParameterInvalid(name, x);
            } catch (InvalidCastException x) {
                ThrowParameterInvalid(name, x);
            } catch {
                throw;
            }

            return null;
        }

        /// <summary>
        /// defaultValue encodes three states: -1 means there is no default and a missing key
        /// throws, 0 means false, and any other value means true.
        /// </summary>
        static bool GetBooleanParameter(this IDictionary<string, object> parameters, string name, int defaultValue) {
            object value;
            if (!parameters.TryGetValue(name, out value) || value == null) {
                if (defaultValue != -1) {
                    return (defaultValue != 0);
                } else {
                    ThrowParameterNotFound(name);
                }
            }

            try {
                // Convert.ToBoolean accepts "True" and "False" in any letter case, and numbers,
                // where non-zero is true. A string such as "yes" raises FormatException and is
                // rewrapped below.
                bool result = Convert.ToBoolean(value);

                return result;
            } catch (ArgumentException x) {
                ThrowParameterInvalid(name, x);
            } catch (FormatException x) {
                ThrowParameterInvalid(name, x);
            } catch (OverflowException x) {
                ThrowParameterInvalid(name, x);
            } catch (InvalidCastException x) {
                ThrowParameterInvalid(name, x);
            } catch {
                throw;
            }

            return false;
        }

        /// <summary>
        /// Has no default, so a missing or null entry throws ConfigurationErrorsException.
        /// </summary>
        public static int GetInt32Parameter(this IDictionary<string, object> parameters, string name) {
            return GetInt32Parameter(parameters, name, 0, false, null);
        }

        /// <summary>
        /// A missing or null entry returns defaultValue directly, without validation.
        /// </summary>
        public static int GetInt32Parameter(this IDictionary<string, object> parameters, string name, int defaultValue) {
            return GetInt32Parameter(parameters, name, defaultValue, true, null);
        }

        /// <summary>
        /// The validator runs only on a value that is present, and its failures are reported as
        /// invalid-parameter errors.
        /// </summary>
        public static int GetInt32Parameter(this IDictionary<string, object> parameters, string name, IntegerValidator validator) {
            return GetInt32Parameter(parameters, name, 0, false, validator);
        }

        public static int GetInt32Parameter(this IDictionary<string, object> parameters, string name, int defaultValue, IntegerValidator validator) {
            return GetInt32Parameter(parameters, name, defaultValue, true, validator);
        }

        /// <summary>
        /// The string overloads follow the same split: those without defaultValue throw on a
        /// missing entry, and the others return the default.
        /// </summary>
        public static string GetStringParameter(this IDictionary<string, object> parameters, string name) {
            return GetStringParameter(parameters, name, null, false, null);
        }

        public static string GetStringParameter(this IDictionary<string, object> parameters, string name, string defaultValue) {
            return GetStringParameter(parameters, name, defaultValue, true, null);
        }

        public static string GetStringParameter(this IDictionary<string, object> parameters, string name, StringValidator validator) {
            return GetStringParameter(parameters, name, null, false, validator);
        }

        public static string GetStringParameter(this IDictionary<string, object> parameters, string name, string defaultValue, StringValidator validator) {
            return GetStringParameter(parameters, name, defaultValue, true, validator);
        }

        /// <summary>
        /// The pattern is checked against the raw stored object before it is converted with
        /// ToString.
        /// </summary>
        public static string GetStringParameter(this IDictionary<string, object> parameters, string name, RegexStringValidator validator) {
            return GetStringParameter(parameters, name, null, false, validator);
        }

        public static string GetStringParameter(this IDictionary<string, object> parameters, string name, string defaultValue, RegexStringValidator validator) {
            return GetStringParameter(parameters, name, defaultValue, true, validator);
        }

        /// <summary>
        /// Passes -1, so a missing entry throws.
        /// </summary>
        public static bool GetBooleanParameter(this IDictionary<string, object> parameters, string name) {
            return GetBooleanParameter(parameters, name, -1);
        }

        /// <summary>
        /// Maps the default to 1 or 0. For example, true becomes 1, and a missing key then returns
        /// true.
        /// </summary>
        public static bool GetBooleanParameter(this IDictionary<string, object> parameters, string name, bool defaultValue) {
            return GetBooleanParameter(parameters, name, defaultValue ? 1 : 0);
        }

        /// <summary>
        /// Configures the specified instance utilizing .NET-Reflection.
        /// </summary>
        /// <param name="o">The object instance to be configured.</param>
        /// <param name="parameters">The parameter dictionary to be applied.</param>
        /// <param name="log">A logger.</param>
        /// <param name="options">Options controlling property lookup and whether not-found or invalid properties are ignored.</param>
        /// <remarks>
        /// Unless <paramref name="options"/> tell to ignore the problem, a <see cref="ConfigurationErrorsException"/> is thrown if any of the
        /// configuration values cannot be applied.
        /// </remarks>
        public static void ReflectionConfigure(object o, IDictionary<string, object> parameters, ILog log, ReflectionConfigurationOptions options) {
            // o must not be null, since its runtime type drives the property lookup.
            Type t = o.GetType();
            // Static and FlattenHierarchy let keys also reach public static properties, including
            // those declared on base classes.
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy;

            // NonPublic adds non-public properties. IgnoreCase lets a key such as "timeout" match
            // a property named Timeout.
            if ((options & ReflectionConfigurationOptions.NonPublic) != 0) {
                flags |= BindingFlags.NonPublic;
            }

            if ((options & ReflectionConfigurationOptions.IgnoreCase) != 0) {
                flags |= BindingFlags.IgnoreCase;
            }

            PropertyInfo property;
            foreach (KeyValuePair<string, object> parameter in parameters) {
                property = t.GetProperty(parameter.Key, flags);

                // An unknown key is logged and skipped when IgnoreMissingProperites is set.
                // Otherwise it stops the loop, and properties set for earlier keys keep their new
                // values.
                if (property == null) {
                    if ((options & ReflectionConfigurationOptions.IgnoreMissingProperites) != 0) {
                        if (log != null) {
                            log.WarnFormat(Messages.ConfigurationHelper_ParamNotFound, parameter.Key);
                        }
                        continue;
                    } else {
                        ThrowParameterNotFound(parameter.Key);
                    }
                }

                ReflectionSetProperty(o, property, parameter.Key, parameter.Value, log, options);
            }
        }

        /// <summary>
        /// Runs the value through three steps: a null for a value-type property is reported as
        /// invalid, a value of a type that is not assignable is converted, and the result is
        /// assigned. Each failure is logged when IgnoreSetterExceptions is set and thrown as
        /// ConfigurationErrorsException otherwise.
        /// </summary>
        static void ReflectionSetProperty(object o, PropertyInfo property, string propertyName, object value, ILog log, ReflectionConfigurationOptions options) {
            Type pt = property.PropertyType;

            if (value == null) {
                // we permit NULL only for nullable properties
                if (pt.IsValueType) {
                    // property not nullable
                    if ((options & ReflectionConfigurationOptions.IgnoreSetterExceptions) != 0) {
                        if (log != null) {
                            log.ErrorFormat(Messages.ConfigurationHelper_ParamInvalid, propertyName);
                        }
                    } else {
                        ThrowParameterInvalid(propertyName, null);
                    }
                }
            } else {
                // Conversion happens only when the value is not assignable to the property type. For example, the
                // string "42" for an int property goes through the Int32 TypeConverter and becomes
                // 42.
                if (!pt.IsAssignableFrom(value.GetType())) {
                    try {
                        // ConvertFrom without a culture argument parses with the current culture,
                        // so a string such as "1.5" for a double property depends on the thread's
                        // decimal separator.
                        TypeConverter converter = TypeDescriptor.GetConverter(pt);
                        value = converter.ConvertFrom(value);
                    } catch (Exception x) {
                        if ((options & ReflectionConfigurationOptions.IgnoreSetterExceptions) != 0) {
                            if (log != null) {
                                log.ErrorFormat(Messages.ConfigurationHelper_ParamInvalid, propertyName);
                            }
                        } else {
                            ThrowParameterInvalid(propertyName, x);
                        }
                    }
                }
            }

            // A null for a reference-type property reaches this point directly and is assigned. An
            // exception thrown inside the setter comes wrapped by reflection in
            // TargetInvocationException, and that wrapper is what gets logged or kept as the inner
            // exception.
            try {
                property.SetValue(o, value, null);
            } catch (Exception x) {
                if ((options & ReflectionConfigurationOptions.IgnoreSetterExceptions) != 0) {
                    if (log != null) {
                        log.Error(string.Format(Messages.ConfigurationHelper_ParamInvalid, propertyName), x);
                    }
                } else {
                    ThrowParameterInvalid(propertyName, x);
                }
            }
        }

    }


}
