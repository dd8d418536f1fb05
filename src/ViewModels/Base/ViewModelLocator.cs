using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Jalvalia.Services.IService;
using Jalvalia.Services.Service;
using Xamarin.Forms;

namespace Jalvalia.ViewModels.Base
{
    /// <summary>
    /// Builds view models with their services. A view that sets AutoWireViewModel gets the view
    /// model of the same name (Jalvalia.Views.FooView → Jalvalia.ViewModels.FooViewModel) as its
    /// BindingContext while its XAML loads, so the view can use it right after
    /// InitializeComponent. A view without such a view model keeps its context.
    /// </summary>
    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutoWireViewModelProperty =
            BindableProperty.CreateAttached("AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), default(bool), propertyChanged: OnAutoWireViewModelChanged);

        /// <summary>
        /// Services are built once, on first use, and shared.
        /// </summary>
        static readonly Dictionary<Type, Type> Registrations = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();

        static ViewModelLocator()
        {
            Register<INavigationService, NavigationService>();
            Register<IDialogService, DialogService>();
            Register<ICustomerService, CustomerService>();
            Register<IMasterService, MasterService>();
            Register<IProductService, ProductService>();
            Register<IServiceRequestService, ServiceRequestService>();
            Register<IForgotPasswordService, ForgotPasswordService>();
            Register<IStoreLocatorService, StoreLocatorService>();
            Register<ILoyaltyPointService, LoyaltyPointService>();
        }

        public static bool GetAutoWireViewModel(BindableObject bindable)
        {
            return (bool)bindable.GetValue(AutoWireViewModelProperty);
        }

        public static void SetAutoWireViewModel(BindableObject bindable, bool value)
        {
            bindable.SetValue(AutoWireViewModelProperty, value);
        }

        static void Register<TInterface, T>() where T : TInterface
        {
            Registrations[typeof(TInterface)] = typeof(T);
        }

        public static T Resolve<T>() where T : class
        {
            return (T)Resolve(typeof(T));
        }

        /// <summary>
        /// A registered service comes from the shared instances; any other type is built anew,
        /// through its widest constructor, with each parameter resolved in turn.
        /// </summary>
        static object Resolve(Type type)
        {
            lock (Instances)
            {
                if (Registrations.TryGetValue(type, out Type implementation))
                {
                    if (!Instances.TryGetValue(type, out object instance))
                        Instances[type] = instance = Create(implementation);
                    return instance;
                }
            }
            return Create(type);
        }

        static object Create(Type type)
        {
            var constructor = type.GetTypeInfo().DeclaredConstructors
                .Where(c => c.IsPublic && !c.IsStatic)
                .OrderByDescending(c => c.GetParameters().Length)
                .First();
            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }

        static void OnAutoWireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as Element;
            if (view == null || !(bool)newValue)
                return;

            var viewType = view.GetType();
            var viewModelName = string.Format(CultureInfo.InvariantCulture, "{0}Model, {1}",
                viewType.FullName.Replace(".Views.", ".ViewModels."), viewType.GetTypeInfo().Assembly.FullName);
            var viewModelType = Type.GetType(viewModelName);
            if (viewModelType == null)
                return;

            view.BindingContext = Resolve(viewModelType);
        }
    }
}
