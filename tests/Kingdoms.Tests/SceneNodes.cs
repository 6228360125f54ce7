using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using KingdomsClient;
using Servers;
using UnityEngine;
using Xunit;

// The engine's scene and clock, the client's settings and the stand-in servers are process-wide: no test runs beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Kingdoms.Tests
{
    // The engine stand-in keeps one scene and one clock for the process: these tests run on their own.
    [CollectionDefinition("Engine", DisableParallelization = true)]
    public class EngineCollection { }

    /// <summary>
    /// Makes the scene nodes a job looks up, as the engine would from a scene: empty GameObjects
    /// with the named components. The roots are kept for the test's clean-up.
    /// </summary>
    public abstract class SceneNodes
    {
        protected readonly List<GameObject> m_roots = new List<GameObject>();

        protected Transform Node(Transform parent, string name, params Type[] components)
        {
            var go = new GameObject(name);
            go.transform.parent = parent;
            if (parent == null)
            {
                m_roots.Add(go);
            }
            foreach (Type component in components)
            {
                go.AddComponent(component);
            }
            return go.transform;
        }

        protected Transform[] Nodes(Transform parent, string[] names, params Type[] components)
        {
            return Array.ConvertAll(names, name => Node(parent, name, components));
        }

        /// <summary>
        /// Starts the stand-in servers on free loopback ports and takes a trial session from the
        /// login stand-in (a continued trial), which the realm and battle stand-ins ask for.
        /// </summary>
        protected static async Task StartServersWithTrialSession(string dataDirectory = null)
        {
            var anyPort = new IPEndPoint(IPAddress.Loopback, 0);
            StandInServers.Start(anyPort, anyPort, anyPort, anyPort, dataDirectory);
            using (var http = new HttpClient())
            {
                string trial = await http.GetStringAsync("http://" + StandInServers.Login + "/v2/?login.c&order=registernewtrial&version=117&username=trial");
                // The trial continued: a new trial's first realm connection would start the tutorial.
                trial = await http.GetStringAsync("http://" + StandInServers.Login + "/v2/?login.c&order=continuetrial&version=117&username=" + trial.Split('\n')[2].Substring("SAVE_TRIAL_USERNAME=".Length));
                Client.ClientSettings.SessionID = trial.Split('\n')[0].Substring("SESSION=".Length);
            }
            Client.ClientSettings.LoginBoxAddress = StandInServers.Login.ToString();
        }
    }
}
