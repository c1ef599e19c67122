using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

// The game keeps its managers in static singletons and the engine stand-in runs one world: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
[assembly: Game.Tests.FreshWorldPerClass]

namespace Game.Tests
{
    /// <summary>
    /// Each test class starts as a new launch of the game would: the world of the class before it is destroyed, the
    /// singletons can be made again, and the static events and delegates forget the destroyed objects that listened to them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class FreshWorldPerClassAttribute : Xunit.Sdk.BeforeAfterTestAttribute
    {
        static Type s_lastClass;
        static RecordsService.RecordsListener s_services;

        public override void Before(MethodInfo methodUnderTest)
        {
            if (methodUnderTest.DeclaringType == s_lastClass) return;
            s_lastClass = methodUnderTest.DeclaringType;
            PlayerLoopRunner.Reset();
            // The services the game calls answer from this machine, as in the start.
            s_services = s_services ?? new RecordsService.RecordsListener();
            AlleTro.Analytics.NetworkManager.EndPoint = s_services.Url;
            PluginsTemplate.Managers.SocialManager.AppInfoUrl = s_services.Url;
            AlleTro.IAPValidator.Validator.ServerUrl = s_services.Url.TrimEnd('/');
            foreach (var assembly in new[] { typeof(ClashOfClickers.CocDouble).Assembly, typeof(GameObject).Assembly, typeof(GoogleSpreadsheet).Assembly })
                foreach (var type in assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
                {
                    for (var singleton = type.BaseType; singleton != null; singleton = singleton.BaseType)
                        if (singleton.IsGenericType && singleton.Name == "Singleton`1")
                            foreach (var field in singleton.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                                field.SetValue(null, field.FieldType == typeof(bool) ? (object)false : null);
                    foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!field.IsInitOnly && typeof(Delegate).IsAssignableFrom(field.FieldType) && field.GetValue(null) is Delegate listeners)
                            field.SetValue(null, Delegate.Combine(listeners.GetInvocationList().Where(d => !(d.Target is UnityEngine.Object)).ToArray()));
                }
        }
    }

    public static class TestWorld
    {
        /// <summary>
        /// A new profile folder under that name, and the profile read and the economy data loaded from Resources/ into the boot
        /// scene's data managers (once a world; the data comes on the next frame), as Startup's first steps leave them.
        /// </summary>
        public static void LoadEconomy(string folder)
        {
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), folder, Guid.NewGuid().ToString("N"));
            if (EconomyManager.Instance != null) return;
            var managers = new GameObject("Managers");
            managers.AddComponent<ClashOfClickers.Managers.HeroesManager>();
            var economy = managers.AddComponent<EconomyManager>();
            managers.AddComponent<ClashOfClickers.Managers.UserManager>().Init();
            economy.Init(new GameObject("Startup").AddComponent<GoogleSpreadsheet>());
            economy.LoadData();
            PlayerLoopRunner.RunFrame();
        }

        /// <summary>
        /// Startup's order once the data and the profile are in: the modifiers, the documents' and the profile's
        /// post-load set-up, the caches and the boosters (the managers this world lacks are made).
        /// </summary>
        public static void InitAfterData()
        {
            if (ClashOfClickers.Managers.BehaviourModifiersManager.Instance == null)
                new GameObject("BehaviourModifiers").AddComponent<ClashOfClickers.Managers.BehaviourModifiersManager>().Init();
            EconomyManager.Instance.InitPostDocumentLoad();
            ClashOfClickers.Managers.UserManager.Instance.InitPostDocumentLoad();
            EconomyManager.Instance.InitCaches();
            if (ClashOfClickers.Managers.BoosterManager.Instance == null)
                new GameObject("Boosters").AddComponent<ClashOfClickers.Managers.BoosterManager>().Init();
        }
    }
}
