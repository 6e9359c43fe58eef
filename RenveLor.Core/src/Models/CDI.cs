/*
 * Keeps one Unity container behind static helpers, so the rest of the code can register and
 * resolve types without holding the container itself. The singleton owns both the container and a
 * cached list of service-and-implementation pairs passed to RegisterTypes. Resolve checks the
 * container first. If the type is missing, TryRegister registers the first cached pair whose
 * service types include it, and then the type is resolved. RegisterTypes has to be called before a
 * missing type is resolved, because TryRegister reads the cache directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity;
using Unity.Lifetime;
using Unity.Resolution;
using MvvmCross.IoC;
using RenveLor.Core.Services;

namespace RenveLor.Core.Models
{
    /// <summary>
    /// DI用のクラス
    /// </summary>
    public class CDI
    {
        /// <summary>
        /// Stays null until Instance is first read.
        /// </summary>
        private static CDI instance;

        private CDI()
        {
            // The constructor is private and Instance caches the object, so every static helper
            // works on this one container.
            this.Container = new UnityContainer();
        }

        /// <summary>
        /// Set only by RegisterTypes, and null before that call; TryRegister searches it each time
        /// a type is missing from the container.
        /// </summary>
        private IEnumerable<MvxTypeExtensions.ServiceTypeAndImplementationTypePair> cachedTypes;

        /// <summary>
        /// インスタンス
        /// </summary>
        public static CDI Instance
        {
            // Creates the singleton on first access and returns the same object on every later
            // access.
            get { return instance ?? (instance = new CDI()); }
        }
        
        /// <summary>
        /// Unityのインスタンス
        /// </summary>
        public UnityContainer Container
        {
            get;
            private set;
        }

        /// <summary>
        /// 型の登録
        /// </summary>
        /// <typeparam name="TInterface">登録する型</typeparam>
        /// <typeparam name="TType">本来の型</typeparam>
        public static void RegisterType<TInterface, TType>() where TInterface : class where TType : class, TInterface
        {
            // Uses Unity's default lifetime, so each Resolve builds a new TType.
            CDI.Instance.Container.RegisterType<TInterface, TType>();
        }

        /// <summary>
        /// 型の登録
        /// </summary>
        /// <typeparam name="TInterface">登録する型</typeparam>
        /// <typeparam name="TType">本来の型</typeparam>
        public static void RegisterType<TInterface, TType>(ContainerControlledLifetimeManager lifetimeManager) where TInterface : class where TType : class, TInterface
        {
            // With a ContainerControlledLifetimeManager the container builds TType once and
            // returns that same object on every later resolve.
            CDI.Instance.Container.RegisterType<TInterface, TType>(lifetimeManager);
        }
        
        /// <summary>
        /// 型の登録
        /// </summary>
        /// <typeparam name="TInterface">登録する型</typeparam>
        /// <param name="instance">登録するインスタンス</param>
        public static void RegisterInstance<TInterface>(TInterface instance) where TInterface : class
        {
            // Each later resolve of TInterface returns this exact object.
            CDI.Instance.Container.RegisterInstance<TInterface>(instance);
        }

        /// <summary>
        /// Type時に対応するオブジェクトがContainerに登録済みかの判定
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool IsRegistered(Type type)
        {
            return CDI.Instance.Container.IsRegistered(type);
        }

        /// <summary>
        /// Generics指定時に対応するオブジェクトがContainerに登録済みかの判定
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static bool IsRegistered<T>()
        {
            return CDI.Instance.Container.IsRegistered<T>();
        }

        /// <summary>
        /// 型の取得
        /// </summary>
        /// <typeparam name="TInterface">インスタンス生成する型</typeparam>
        /// <returns>登録されたインスタンス</returns>
        public static TInterface Resolve<TInterface>() where TInterface : class
        {
            //未登録の型の場合
            if(!CDI.IsRegistered<TInterface>()){
                //キャッシュから登録探してみる
                CDI.TryRegister<TInterface>();
            }
            //それでもなければ解決に失敗して例外
            return CDI.Instance.Container.Resolve<TInterface>();
        }

        /// <summary>
        /// DI用の型情報リストのキャッシュ
        /// </summary>
        /// <param name="types"></param>
        public static void RegisterTypes(IEnumerable<MvxTypeExtensions.ServiceTypeAndImplementationTypePair> types)
        {
            CDI.Instance.cachedTypes = types;
        }

        /// <summary>
        /// DIコンテナに登録されていないものがもしあったらキャッシュから補填
        /// </summary>
        /// <typeparam name="TInterface"></typeparam>
        public static bool TryRegister<TInterface>()
        {
            var interfaceType = typeof(TInterface);
            // Takes the first pair in cache order that lists the requested type; if two pairs list
            // the same interface, the earlier pair wins.
            var refType = CDI.Instance.cachedTypes.FirstOrDefault(t => t.ServiceTypes.Contains(interfaceType));
            if(refType == null)
            {
                // The container is left unchanged, and Resolve still attempts resolution, which
                // fails for an unregistered interface.
                return false;
            }
            // Registered with the default lifetime, so later Resolve calls pass the IsRegistered
            // check and skip this search.
            CDI.Instance.Container.RegisterType(interfaceType, refType.ImplementationType);
            return true;
        }
    }
}
