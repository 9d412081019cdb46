/*
 * Calls a public method, found by name through reflection, on a ViewModel in the hierarchy;
 * subclasses call Invoke from their input handlers. Bind searches parent ViewModels nearest first,
 * or the children of the nearest parent when routeCommandDown is set. The result is cached in
 * viewModel, methodInfo and methodParams unless dynamicBinding makes Invoke bind again each time.
 * Invoke chooses the argument: a custom value, a sibling component of the parameter's type, none,
 * or bindingTag converted to the parameter type.
 */
using UnityEngine;

namespace RentaFen
{
    /// <summary>A binding that calls a method on a viewModel</summary>
    public class CommandBinding : MonoBehaviour, IBinding
    {
        public string methodName;
        /// <summary>
        /// When set, this text is passed as the method's argument.
        /// </summary>
        public string bindingTag;

        [Tooltip("Should this binding look <i>down</i> through the hierarchy of ViewModels, from the nearest parent ViewModel, for a method to invoke? The default behavior is to only search upward through parents.")]
        public bool routeCommandDown;

        [Tooltip("Should this binding search for a method to call every time it fires? The default behavior is to only search for a method to invoke once and cache that result. Use this option when you are binding to targets that come and go over time and might change from one firing to the next.")]
        public bool dynamicBinding;

        protected ViewModel viewModel;

        private System.Reflection.MethodInfo methodInfo;
        private System.Reflection.ParameterInfo[] methodParams;
        /// <summary>
        /// Shared by all instances for calls with no arguments.
        /// </summary>
        private static object[] emptyArgs = new object[0];

        protected virtual void Start()
        {
            if (string.IsNullOrEmpty(methodName))
            {
                Debug.LogWarning("CommandBinding has no method name set, so will be ignored", this);
            }
            else if (!dynamicBinding)
            {
                // With dynamicBinding on, binding waits until each Invoke.
                Bind();
            }
        }

        /// <summary>
        /// seekOnly suppresses warnings and returns null when no method is found, so callers can
        /// test for a target.
        /// </summary>
        public ViewModel Bind(bool seekOnly = false)
        {
            // When routeCommandDown is true, starting at the current ViewModel, look for a child ViewModel that has this method.
            // When routeCommandDown is false, look to parent ViewModels for this method.
            if (routeCommandDown)
            {
                // GetComponentInParent also checks this GameObject itself.
                var parentVm = GetComponentInParent<ViewModel>();
                if (parentVm == null)
                {
                    if (!seekOnly)
                    {
                        Debug.LogWarning("Binding is not under a ViewModel, so won't have any effect", this);
                    }
                }
                else
                {
                    // Includes inactive children; the first match in hierarchy order wins.
                    var childVms = parentVm.GetComponentsInChildren<ViewModel>(true);
                    foreach (var childVm in childVms)
                    {
                        // Skip the parent
                        if (childVm == parentVm)
                        {
                            continue;
                        }

                        // Find the first child that has a method with this name
                        methodInfo = childVm.GetType().GetMethod(methodName,
                            System.Reflection.BindingFlags.Public
                            | System.Reflection.BindingFlags.Instance);
                        // Only public instance methods are considered. An overloaded name makes
                        // GetMethod throw AmbiguousMatchException.
                        if (methodInfo != null)
                        {
                            viewModel = childVm;
                            break;
                        }
                    }
                    if (viewModel == null)
                    {
                        if (!seekOnly)
                        {
                            Debug.LogWarning("Binding couldn't find a ViewModel with a method <i>" + methodName + "</i> while searching downward, so won't have any effect", this);
                        }
                    }
                }
            }
            else // Handle the default, which is routing up through the GameObject hierarchy
            {
                // Nearest first, starting with this GameObject and including inactive ones.
                var ancestorVms = GetComponentsInParent<ViewModel>(true);

                foreach (var ancestorVm in ancestorVms)
                {
                    // Assigned on each pass. If no ancestor has the method, viewModel ends as the
                    // outermost ViewModel; the warning then names that type, and seekOnly turns
                    // the result into null.
                    viewModel = ancestorVm;
                    methodInfo = viewModel.GetType().GetMethod(methodName);
                    if (methodInfo != null)
                    {
                        break;
                    }
                }
                if (viewModel == null)
                {
                    if (!seekOnly)
                    {
                        Debug.LogWarning("Binding is not under a ViewModel, so won't have any effect", this);
                    }
                }
                else
                {
                    // The default GetMethod finds public instance or static methods.
                    methodInfo = viewModel.GetType().GetMethod(methodName);
                    if (methodInfo == null && !seekOnly)
                    {
                        Debug.LogWarning("Binding did not find a method <i>" + methodName + "</i> to bind to on <i>" + viewModel.GetType() + "</i>", this);
                    }
                }
            }
            if (methodInfo != null)
            {
                // Refreshed only on success, so a failed Bind keeps the parameter list from an
                // earlier success.
                methodParams = methodInfo.GetParameters();
            }
            if (seekOnly && methodInfo == null)
            {
                viewModel = null;
            }
            return viewModel;
        }

        public ViewModel ViewModel
        {
            get { return viewModel; }
            set { viewModel = value; }
        }

        /// <summary>
        /// Example: for Foo(int) with bindingTag "3", the tag is converted to 3. For Bar(Image)
        /// with no tag, the Image on this GameObject is passed, or null if there is none. An
        /// explicit null customArg falls through to the other cases.
        /// </summary>
        protected void Invoke(object customArg = null)
        {
            if (dynamicBinding)
            {
                Bind();
            }
            if (viewModel != null && methodInfo != null)
            {
                // Passed as the only argument, whatever the method's parameter count.
                if (customArg != null)
                {
                    methodInfo.Invoke(viewModel, new object[] { customArg });
                }
                else if (methodParams != null && methodParams.Length == 1 && string.IsNullOrEmpty(bindingTag))
                {
                    // If the method takes one parameter, pass the component on this GameObject that has a matching type (if there is one)
                    var comp = GetComponent(methodParams[0].ParameterType);
                    methodInfo.Invoke(viewModel, new object[] { comp });
                }
                else if (string.IsNullOrEmpty(bindingTag))
                {
                    methodInfo.Invoke(viewModel, emptyArgs);
                }
                else // A binding tag shall be passed to the method!
                {
                    object convertedValue = null;
                    // A parameter of type object gets the raw string, as does a method with zero
                    // or several parameters.
                    if (methodParams != null && methodParams.Length == 1 && methodParams[0].ParameterType != typeof(object))
                    {
                        // Parses with the current culture; text that can't be parsed, such as
                        // "abc" for an int, throws FormatException.
                        convertedValue = System.Convert.ChangeType(bindingTag, methodParams[0].ParameterType);
                    }
                    else
                    {
                        convertedValue = bindingTag;
                    }
                    methodInfo.Invoke(viewModel, new object[] { convertedValue });
                }
            }
        }

        /// <summary>
        /// Null unless the method takes exactly one parameter. Subclasses use it to fetch a
        /// component of that type.
        /// </summary>
        protected System.Type ArgumentType
        {
            get { return methodParams == null || methodParams.Length != 1 ? null : methodParams[0].ParameterType; }
        }

        /// <summary>
        /// Lets editor code force a lookup on demand.
        /// </summary>
        public void __Editor_Bind()
        {
            Bind();
        }
    }
}
