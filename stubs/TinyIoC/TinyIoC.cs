// Stand-in for the TinyIoC container (TinyIoCContainer and its registration options), which is not
// served as a package. Written from the app's callers (HorizonForAndroidApp): registrations by type,
// by instance and by name; constructors filled by parameter name from NamedParameterOverloads, else by
// resolving the parameter's type; one instance per registration by default, a new one per resolve
// after AsMultiInstance.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TinyIoC
{
    /// <summary>
    /// Constructor arguments by parameter name.
    /// </summary>
    public class NamedParameterOverloads : Dictionary<string, object>
    {
        public NamedParameterOverloads()
        {
        }
    }

    public class TinyIoCResolutionException : Exception
    {
        public TinyIoCResolutionException(Type type, string reason)
            : base(string.Format("Unable to resolve type: {0} ({1})", type.FullName, reason))
        {
        }
    }

    public class TinyIoCContainer
    {
        public static TinyIoCContainer Current { get; } = new TinyIoCContainer();

        private readonly object _padlock = new object();
        private readonly Dictionary<Tuple<Type, string>, Registration> _registrations = new Dictionary<Tuple<Type, string>, Registration>();

        /// <summary>
        /// What one registration builds. Instance holds the single instance once built (or the one given).
        /// </summary>
        internal class Registration
        {
            public Type ImplementationType;
            public bool MultiInstance;
            public object Instance;
        }

        /// <summary>
        /// The options of one registration.
        /// </summary>
        public sealed class RegisterOptions
        {
            private readonly Registration _registration;

            internal RegisterOptions(Registration registration)
            {
                _registration = registration;
            }

            /// <summary>
            /// Every resolve builds a new instance.
            /// </summary>
            public RegisterOptions AsMultiInstance()
            {
                if (_registration.ImplementationType == null)
                {
                    // Real TinyIoC throws its TinyIoCRegistrationException when an instance
                    // registration is made multi-instance; this stub throws
                    // InvalidOperationException instead.
                    throw new InvalidOperationException("An instance registration cannot be multi-instance.");
                }
                _registration.MultiInstance = true;
                _registration.Instance = null;
                return this;
            }
        }

        public RegisterOptions Register<RegisterType, RegisterImplementation>()
            where RegisterType : class
            where RegisterImplementation : class, RegisterType
        {
            return Register(typeof(RegisterType), typeof(RegisterImplementation), string.Empty);
        }

        public RegisterOptions Register<RegisterType>(RegisterType instance)
            where RegisterType : class
        {
            return AddRegistration(typeof(RegisterType), string.Empty, new Registration { Instance = instance });
        }

        public RegisterOptions Register(Type registerType, Type registerImplementation, string name)
        {
            if (!registerType.IsAssignableFrom(registerImplementation) || registerImplementation.IsAbstract)
            {
                // When the implementation cannot be built as the registered type, real TinyIoC
                // throws TinyIoCRegistrationTypeException; this stub throws ArgumentException,
                // which a handler for the library's exception type would not catch.
                throw new ArgumentException(string.Format("{0} cannot be built as {1}.", registerImplementation.FullName, registerType.FullName));
            }
            return AddRegistration(registerType, name, new Registration { ImplementationType = registerImplementation });
        }

        private RegisterOptions AddRegistration(Type registerType, string name, Registration registration)
        {
            lock (_padlock)
            {
                _registrations[Tuple.Create(registerType, name ?? string.Empty)] = registration;
            }
            return new RegisterOptions(registration);
        }

        public ResolveType Resolve<ResolveType>()
            where ResolveType : class
        {
            return Resolve<ResolveType>(string.Empty, new NamedParameterOverloads());
        }

        public ResolveType Resolve<ResolveType>(NamedParameterOverloads parameters)
            where ResolveType : class
        {
            return Resolve<ResolveType>(string.Empty, parameters);
        }

        public ResolveType Resolve<ResolveType>(string name, NamedParameterOverloads parameters)
            where ResolveType : class
        {
            object result;
            string reason;
            if (!TryResolveInternal(typeof(ResolveType), name, parameters, out result, out reason))
            {
                throw new TinyIoCResolutionException(typeof(ResolveType), reason);
            }
            return (ResolveType)result;
        }

        /// <summary>
        /// False when the type is not registered or no constructor of its implementation can be filled.
        /// </summary>
        public bool TryResolve<ResolveType>(NamedParameterOverloads parameters, out ResolveType resolvedType)
            where ResolveType : class
        {
            object result;
            string reason;
            if (TryResolveInternal(typeof(ResolveType), string.Empty, parameters, out result, out reason))
            {
                resolvedType = (ResolveType)result;
                return true;
            }
            resolvedType = null;
            return false;
        }

        private bool TryResolveInternal(Type type, string name, NamedParameterOverloads parameters, out object result, out string reason)
        {
            result = null;
            Registration registration;
            lock (_padlock)
            {
                _registrations.TryGetValue(Tuple.Create(type, name ?? string.Empty), out registration);
            }
            // By default, real TinyIoC tries to build an unregistered concrete class on resolve;
            // this stub fails for any type with no registration under the name. That includes
            // constructor parameters that TryConstruct resolves by type.
            if (registration == null)
            {
                reason = string.IsNullOrEmpty(name) ? "not registered" : string.Format("not registered under the name \"{0}\"", name);
                return false;
            }
            if (registration.MultiInstance)
            {
                return TryConstruct(registration.ImplementationType, parameters, out result, out reason);
            }
            // One instance per registration: built on its first resolve.
            lock (registration)
            {
                if (registration.Instance == null)
                {
                    object built;
                    if (!TryConstruct(registration.ImplementationType, parameters, out built, out reason))
                    {
                        return false;
                    }
                    registration.Instance = built;
                }
            }
            result = registration.Instance;
            reason = null;
            return true;
        }

        /// <summary>
        /// Builds the type through its public constructor with the most parameters that can all be filled:
        /// each by its name from the overloads, else by resolving the parameter's type.
        /// </summary>
        private bool TryConstruct(Type implementationType, NamedParameterOverloads parameters, out object result, out string reason)
        {
            parameters = parameters ?? new NamedParameterOverloads();
            foreach (var constructor in implementationType.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var constructorParameters = constructor.GetParameters();
                var args = new object[constructorParameters.Length];
                var filled = true;
                for (int i = 0; i < constructorParameters.Length && filled; i++)
                {
                    var parameter = constructorParameters[i];
                    object value;
                    if (parameters.TryGetValue(parameter.Name, out value) && (value == null ? !parameter.ParameterType.IsValueType : parameter.ParameterType.IsInstanceOfType(value)))
                    {
                        args[i] = value;
                    }
                    else
                    {
                        string ignored;
                        filled = TryResolveInternal(parameter.ParameterType, string.Empty, new NamedParameterOverloads(), out args[i], out ignored);
                    }
                }
                if (filled)
                {
                    try
                    {
                        // Real TinyIoC wraps an exception thrown by the constructor in a
                        // TinyIoCResolutionException. This stub rethrows the constructor's own
                        // exception, from Resolve and TryResolve alike, so TryResolve throws here
                        // rather than answering false.
                        result = constructor.Invoke(args);
                    }
                    catch (TargetInvocationException ex)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                        throw;
                    }
                    reason = null;
                    return true;
                }
            }
            result = null;
            reason = string.Format("no constructor of {0} can be filled", implementationType.FullName);
            return false;
        }
    }
}
