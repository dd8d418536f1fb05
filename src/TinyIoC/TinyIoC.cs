#region TinyIoC

namespace TinyIoC
{
    #region Public enumerations

    #region UnregisteredResolutionActions

    /// <summary>
    /// The action to use when an unregistered type is being resolved
    /// and an UnregisteredResolutionAction delegate has not been supplied.
    /// </summary>
    public enum UnregisteredResolutionActions
    {
        /// <summary>
        /// Attempt to resolve the type, even if the type isn't registered. Constructor (and all other injections)
        /// will be attemped, and if resolvable the type will be returned.
        /// </summary>
        AttemptResolve,

        /// <summary>
        /// Fail resolution if the type has not been registered with the container.
        /// </summary>
        Fail,

        /// <summary>
        /// Attempt to resolve, but only if the type is a concreate type (is a class, not an interface or abstract class)
        /// </summary>
        GenericsOnly,
    }
    #endregion

    #region NamedResolutionFailureActions

    /// <summary>
    /// The action to use when resolving a named type and the
    /// type could not be resolved, and a NamedResolutionAction
    /// delegate has not been supplied
    /// </summary>
    public enum NamedResolutionFailureActions
    {
        /// <summary>
        /// Attempt resolution of non-named type and register if resolved
        /// </summary>
        AttemptUnnamedResolution,

        /// <summary>
        /// Fail resolution
        /// </summary>
        Fail,
    }
    #endregion

    #region DuplicateImplementationActions

    /// <summary>
    /// The action to use when attempting to register a type
    /// and that type has already been registered.
    /// </summary>
    public enum DuplicateImplementationActions
    {
        /// <summary>
        /// Replaces the existing registration with the new
        /// registration.
        /// </summary>
        RegisterSingle,

        /// <summary>
        /// Keep the existing registration and add another.
        /// </summary>
        RegisterMultiple,

        /// <summary>
        /// Fail to register.
        /// </summary>
        Fail,
    }
    #endregion

    #endregion
}
#endregion
