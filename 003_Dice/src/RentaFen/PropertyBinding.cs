using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

namespace RentaFen {
	/// <summary>
	/// Add to any view or control that should be bound to a data property.
	/// Subclass for wiring up binding between controls and specific properties in more detail.
	/// </summary>
	public class PropertyBinding : MonoBehaviour, IBinding {
		/// <summary>
		/// Shared empty argument list for parameterless getters, to avoid allocating on each call.
		/// </summary>
		protected static readonly object[] emptyArgs = new object[0];

		/// <summary>
		/// The name of the property that should be bound.
		/// I.e. if the view-model's property is:
		/// <code>
		/// public string Display { ... }
		/// </code>
		/// you'll need to specify <b>Display</b> in the property name.
		/// </summary>
		public string propertyName;

		/// <summary>
		/// OPTIONAL: You can set this to be any object you want, it will be passed to the GetPropertyName(object obj) and SetPropertyName(object val, object obj) methods in a view-model.
		/// This is useful if you have some common information you want to access from multiple objects in a collection -- put the common info in the binding tag, and you don't need to explicitly store it on every object in the collection.
		/// </summary>
		public object bindingTag;

		/// <summary>
		/// OPTIONAL: Delay a certain amount of seconds before updating the binding when the bound property changes.
		/// </summary>
		public float receiveDelaySeconds = 0;

		protected ViewModel viewModel;

		private PropertyInfo propInfo;

		private MethodInfo getMethodInfo; // Used if bindingTag is set
		private MethodInfo setMethodInfo; // Also used if bindingTag is set

		private Type dataType;
		private Action<string, object> handlePropertyChangedDelegate;

		// Cached method information, allows us to avoid reflection on data sets which have hundreds of objects :)
		private MethodInfo propertyGetMethodInfo;

		/// <summary>
		/// Called when the view's value should be 'committed' to the underlying ViewModel. This will typically happen when focus is lost from this control.
		/// Add additional implementations in subclasses to handle pushing changes when focus is lost, etc.
		/// </summary>
		public virtual void CommitChanges() { }

		/// <summary>
		/// Unity implementation of Start. Subclasses should override and call base.Start()
		/// </summary>
		protected virtual void Start() {
			// Without a property name nothing is bound and ReceiveValue is never called.
			if (string.IsNullOrEmpty(propertyName)) {
				Debug.LogWarning("Binding has no property name set, so will be ignored", this);
			} else {
				Bind(false);
			}
		}

		protected virtual void OnBound() {}

		/// <summary>
		/// Binds to a suitable view model. Called by Start by default, but you can manually call it if you change things and need to rebind.
		/// </summary>
		public virtual ViewModel Bind(bool seekOnly = false) {
			if (seekOnly) {
				viewModel = null;
			}
			// Bind to a specified view controller if there is one, otherwise search up the tree
			GameObject parentObject = gameObject;
			// Walks from this object up through parents and stops at the first ViewModel that
			// exposes the property; a non-null existing viewModel skips the search.
			while (parentObject != null && viewModel == null) {
				ViewModel[] components = parentObject.GetComponents<ViewModel>();
				bool foundViewController = false;
				for (int i = 0; i < components.Length && foundViewController == false; i++) {
					ViewModel component = components[i];
					foundViewController = Bind(component, seekOnly);
				}

				if (foundViewController == false) {
					if (parentObject.transform.parent == null) {
						parentObject = null;
					} else {
						parentObject = parentObject.transform.parent.gameObject;
					}
				}
			}

			if (viewModel == null) {
				if (bindingTag != null) {
					Debug.LogWarning("No suitable ViewModel was found for binding; a ViewModel with public methods <i>" +
						"Get" + propertyName + "(...)</i> and <i>" +
						"Set" + propertyName + "</i> should be on this binding's object or on one of its parents", this);
				} else {
					Debug.LogWarning("No suitable ViewModel was found for binding; a ViewModel with a public property called <i>" +
						propertyName + "</i> should be on this binding's object or on one of its parents", this);
				}
			} else {
				if (seekOnly == false) {
					// OnBound runs only on a real bind, so subclasses hook events after the first
					// value was delivered.
					OnBound();
				}
			}

			return viewModel;
		}

		/// <summary>
		/// Tagged bindings need Get{name}(object), and optionally Set{name}(T, object) whose T
		/// matches the getter's return type; untagged ones need a public property.
		/// </summary>
		private bool Bind(ViewModel viewController, bool seekOnly) {
			bool bindingSet = false;
			if (viewController != null) {
				handlePropertyChangedDelegate = HandlePropertyChanged;

				if (bindingTag != null) {
					// Search for "GetPropertyName(object tag)" and "SetPropertyName(eg, object tag)"
					MethodInfo method = viewController.GetType().GetMethod("Set" + propertyName);
					if (method != null) {
						ParameterInfo[] setParams = method.GetParameters();
						if (setParams.Length == 2 && setParams[1].ParameterType == typeof(object)) {
							setMethodInfo = method;
							dataType = setParams[0].ParameterType;
						}
					}

					method = viewController.GetType().GetMethod("Get" + propertyName);
					if (method != null) {
						ParameterInfo[] getParams = method.GetParameters();
						if (getParams.Length == 1 && getParams[0].ParameterType == typeof(object)) {
							// A getter whose return type differs from the setter's value type is
							// rejected, so the pair stay consistent.
							if (dataType == null || dataType == method.ReturnType) {
								getMethodInfo = method;
								dataType = getMethodInfo.ReturnType;
							}
						}
					}

					if (getMethodInfo == null) {
						Debug.LogWarning("Binding tag is set, but no method <i>" + dataType + " Get" + propertyName + "(object)</i> was found on the ViewModel");
					} else {
						bindingSet = true;
					}

					if (bindingSet) {
						viewModel = viewController;

						if (seekOnly == false) {
							// The current value is pushed before subscribing on the tagged path,
							// but after subscribing on the property path.
							HandlePropertyChanged(propertyName, getMethodInfo.Invoke(viewController, new object[] { bindingTag }));
							viewController.AddOnPropertyChangedListener(handlePropertyChangedDelegate);
						}
					}
				}

				// If no binding tag is specified, 
				if (getMethodInfo == null && setMethodInfo == null) {
					// Find the property with reflection, for faster get/set
					propInfo = viewController.GetType().GetProperty(propertyName);
					if (propInfo != null) {
						// The getter is cached for the null-name refresh path in
						// ProcessPropertyChanged.
						propertyGetMethodInfo = propInfo.GetGetMethod();

						dataType = propInfo.PropertyType;
						viewModel = viewController;

						// Don't actually bind if we're not seeking
						if (seekOnly == false) {
							viewController.AddOnPropertyChangedListener(handlePropertyChangedDelegate);
							HandlePropertyChanged(propertyName, propInfo.GetValue(viewController, null));
						}
						bindingSet = true;
					}
				}
			}

			return bindingSet;
		}

		public ViewModel ViewModel {
			get {
				return viewModel;
			}
			// Assigning null throws, since the listener is added to the new value unconditionally.
			set {
				if (viewModel != null) {
					viewModel.RemoveOnPropertyChangedListener(handlePropertyChangedDelegate);
				}
				viewModel = value;
				viewModel.AddOnPropertyChangedListener(handlePropertyChangedDelegate);
			}
		}

		private void HandlePropertyChanged(string propertyName, object newValue) {
			// Delays need a coroutine, which only runs on an active object; when inactive the
			// value is applied at once.
			if (receiveDelaySeconds > 0f && (gameObject.activeInHierarchy)) {
				StartCoroutine(HandlePropertyChangedDeferred(propertyName, newValue));
			} else {
				ProcessPropertyChanged(propertyName, newValue);
			}
		}

		private IEnumerator HandlePropertyChangedDeferred(string propertyName, object newValue) {
			yield return new WaitForSeconds(receiveDelaySeconds);
			ProcessPropertyChanged(propertyName, newValue);
		}

		private void ProcessPropertyChanged (string propertyName, object newValue)
		{
			// HACK: Optimization for when we've got several dozen bound views, to avoid reflection costs: perform the finished results call directly
			if (propertyName == null) {
				if (propertyGetMethodInfo != null) {
					object toSend = propertyGetMethodInfo.Invoke (viewModel, emptyArgs);
					ReceiveValue (toSend);
				} else if (getMethodInfo != null) {
					object toSend = getMethodInfo.Invoke (viewModel, new object[] { bindingTag });
					ReceiveValue (toSend);
				}
			} else if (this.propertyName == propertyName) {
				ReceiveValue (newValue);
			}
		}

		/// <summary>
		/// Called when the bound object's value has been changed. This method usually occurs on the main thread, so you can update your controls directly.
		/// Discussion: Subclasses should override this to do useful things with the new value. If you're doing a lot of UI work with the new value, you should consider
		/// doing it on a background thread, and then precomputing the value on the main thread so that ReceiveValue can just assign it once.
		/// </summary>
		/// <param name="val">The new value of the property.</param>
		protected virtual void ReceiveValue(object val)
		{}

		/// <summary>
		/// Pushes a value back to the bound property of the view-model.
		/// </summary>
		/// <param name="val">Value.</param>
		protected virtual void SendValue(object val)
		{
			object value = val;
			bool customSet = false;
			// Handle some automatic conversions
			if (dataType == typeof(int)) {
				if (val == null) {
					value = 0;
					customSet = true;
				} else if (val is string) {
					int parsedValue = 0;
					int.TryParse((string)val, out parsedValue);
					value = parsedValue;
					customSet = true;
				}
			} else if (dataType == typeof(bool)) {
				if (val == null) {
					value = false;
					customSet = true;
				} else if (val is string) {
					bool parsedValue = false;
					bool.TryParse((string)val, out parsedValue);
					value = parsedValue;
					customSet = true;
				}
			} else if (dataType == typeof(uint)) {
				if (val == null) {
					value = 0u;
					customSet = true;
				} else if (val is string) {
					uint parsedValue = 0;
					uint.TryParse((string)val, out parsedValue);
					value = parsedValue;
					customSet = true;
				}
			} else if (dataType == typeof(short)) {
				if (val == null) {
					value = (short)0;
					customSet = true;
				} else if (val is string) {
					short parsedValue = 0;
					short.TryParse((string)val, out parsedValue);
					value = parsedValue;
					customSet = true;
				}
			} else if (dataType == typeof(ushort)) {
				if (val == null) {
					value = (ushort)0;
					customSet = true;
				} else if (val is string) {
					ushort parsedValue = 0;
					ushort.TryParse((string)val, out parsedValue);
					value = parsedValue;
					customSet = true;
				}
			} else if (dataType == typeof(byte)) {
				if (val == null) {
					value = (byte)0;
					customSet = true;
				} else if (val is string) {
					byte parsedValue = 0;
					byte.TryParse((string)val, out parsedValue);
					value = parsedValue;
					customSet = true;
				}
			} else if (dataType == typeof(float)) {
				if (val == null) {
					value = 0f;
					customSet = true;
				} else if (val is string) {
					float parsedValue = 0;
					float.TryParse((string)val, out parsedValue);
					value = parsedValue;
					customSet = true;
				}
			} else if (dataType == typeof(double)) {
				if (val == null) {
					value = 0d;
					customSet = true;
				} else if (val is string) {
					double parsedValue = 0;
					double.TryParse((string)val, out parsedValue);
					value = parsedValue;
					customSet = true;
				}
			} else if (dataType == typeof(DateTime)) {
				if (val == null) {
					// Null or unparsable dates become the current time rather than a fixed
					// default.
					value = DateTime.Now;
					customSet = true;
				} else if (val is string) {
					DateTime parsedValue = DateTime.Now;
					DateTime.TryParse((string)val, out parsedValue);
					value = parsedValue;
					customSet = true;
				}
			} else if (dataType == typeof(TimeSpan)) {
				if (val == null) {
					value = TimeSpan.Zero;
					customSet = true;
				} else if (val is string) {
					TimeSpan parsedValue = TimeSpan.Zero;
					TimeSpan.TryParse((string)val, out parsedValue);
					value = parsedValue;
					customSet = true;
				}
			}

			if (!customSet && dataType != null) {
				// Everything else goes through Convert.ChangeType, which throws for types with no
				// conversion from the given value.
				value = Convert.ChangeType(val, dataType);
			}

			// if there's a bindingTag, find a SetProperty(object val, object tag) method and call it that way
			if (setMethodInfo != null) {
				setMethodInfo.Invoke(viewModel, new object[]{value, bindingTag});
			} else if (propInfo != null) {
				propInfo.SetValue(viewModel, value, null);
			}
		}

		protected virtual void OnDestroy()
		{
			if (viewModel != null) {
				// Detaches the listener so a destroyed binding is not called back by a living view
				// model.
				viewModel.RemoveOnPropertyChangedListener(HandlePropertyChanged);
			}
		}

		public void __Editor_Bind ()
		{
			Bind (false);
		}
	}
}
