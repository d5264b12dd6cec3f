using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CymeVel.SQLServerDatabaseBackup;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// Loading and selection of the SMO wrapper.
    /// </summary>
    public class SmoWrapperFactoryTests
    {
        [Fact]
        public void InitializeLoadsTheWrapperBesideTheProgramAndSelectsTheNewestThatLoads()
        {
            Environment.SetEnvironmentVariable("CYMEVEL_SQLSERVER_ROOT", Path.GetTempPath());
            var factory = new SmoWrapperFactory();
            factory.Initialize();
            factory.Register(FakeWrapper.Create(99, false));
            Assert.Equal("FolderSmoWrapper", factory.Wrapper.GetType().Name);

            var newer = new SmoWrapperFactory();
            newer.Initialize();
            ISmoWrapper loading = FakeWrapper.Create(99, true);
            newer.Register(loading);
            Assert.Same(loading, newer.Wrapper);
        }

        /// <summary>
        /// A file of the wrappers' name that is no assembly, listed before the wrapper, leaves the wrapper registered.
        /// </summary>
        [Fact]
        public void AWrapperFileThatFailsToLoadLeavesTheNextOnesRegistered()
        {
            Environment.SetEnvironmentVariable("CYMEVEL_SQLSERVER_ROOT", Path.GetTempPath());
            Utils.Logger.Init(null);
            var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            var broken = new List<string>();
            try
            {
                while (!folder.GetFiles().TakeWhile(f => f.Name != "CymeVel.SqlServer.Wrapper.dll").Any(f => broken.Contains(f.Name)))
                {
                    broken.Add("CymeVel.Broken" + broken.Count + ".Wrapper.dll");
                    File.WriteAllText(Path.Combine(folder.FullName, broken[broken.Count - 1]), "no assembly");
                }
                var factory = new SmoWrapperFactory();
                factory.Initialize();
                Assert.Equal("FolderSmoWrapper", factory.Wrapper.GetType().Name);
            }
            finally
            {
                broken.ForEach(name => File.Delete(Path.Combine(folder.FullName, name)));
            }
        }

        /// <summary>
        /// A wrapper of a given version that loads or not.
        /// </summary>
        public class FakeWrapper : DispatchProxy
        {
            private int version;
            private bool loads;

            public static ISmoWrapper Create(int version, bool loads)
            {
                ISmoWrapper wrapper = Create<ISmoWrapper, FakeWrapper>();
                ((FakeWrapper)(object)wrapper).version = version;
                ((FakeWrapper)(object)wrapper).loads = loads;
                return wrapper;
            }

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                return targetMethod.Name == "get_Version" ? (object)version : loads;
            }
        }
    }
}
