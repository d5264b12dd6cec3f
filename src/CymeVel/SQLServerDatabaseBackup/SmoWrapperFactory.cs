/*
 * Finds, registers and chooses an ISmoWrapper implementation. Initialize scans the application
 * base directory for DLLs whose names contain "CymeVel" and "Wrapper". It loads each one and
 * registers an instance of every concrete ISmoWrapper class in it, created through its
 * parameterless constructor. On first access, Wrapper picks the highest-Version wrapper whose
 * LoadSmo succeeds and caches it. If none loads, it returns null and tries again on the next
 * access. One lock guards both the list and the selection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Utils;

namespace CymeVel.SQLServerDatabaseBackup
{
	public class SmoWrapperFactory
	{
		private readonly List <ISmoWrapper> repository = new List <ISmoWrapper>();
		private ISmoWrapper selectedWrapper;

		private readonly object repositoryLock = new object();

		public SmoWrapperFactory()
		{}

		/// <summary>
		/// Duplicates are judged by the wrapper's Equals. Once a wrapper is cached, wrappers
		/// registered later are never considered.
		/// </summary>
		public void Register( ISmoWrapper wrapper )
		{
			lock( repositoryLock )
			{
				if ( !repository.Contains( wrapper ) )
					repository.Add( wrapper );
			}
		}

		private void SelectWrapper()
		{
			lock( repositoryLock )
			{
				// With versions 12 and 11 registered, if LoadSmo fails for 12, then 11 is tried
				// and kept.
				foreach ( ISmoWrapper wrapper in repository.OrderByDescending( w => w.Version ) )
				{
					if ( !wrapper.LoadSmo() ) continue;
					selectedWrapper = wrapper;
					break;
				}
			}
		}

		public ISmoWrapper Wrapper
		{
			get
			{
				// SelectWrapper takes the same lock again on this thread, which Monitor allows
				// because it is reentrant.
				lock( repositoryLock )
				{
					if ( selectedWrapper == null )
						SelectWrapper();
					return selectedWrapper;
				}
			}
		}

		public void Initialize()
		{
			try
			{
				var root = new DirectoryInfo( AppDomain.CurrentDomain.BaseDirectory );

				List<FileInfo> repositoryassemblyList = root.GetFiles()
					.Where( f => f.Extension.Equals( ".dll", StringComparison.InvariantCultureIgnoreCase ) )
					.Where( f => f.Name.Contains( "CymeVel" ) )
					.Where( f => f.Name.Contains( "Wrapper" ) ).ToList();

				foreach ( FileInfo assembly in repositoryassemblyList )
				{
					// The try is per assembly, so a DLL that fails to load or instantiate is
					// logged and the scan continues.
					try
					{
						Assembly asm = Assembly.LoadFrom( assembly.FullName );
						List<Type> types = asm.GetTypes().Where( t => typeof( ISmoWrapper ).IsAssignableFrom( t ) && t.IsClass && !t.IsAbstract ).ToList();
						if ( CollectionHelpers.HasElements( types ) )
						{
							foreach ( Type type in types )
							{
								Register( (ISmoWrapper)Activator.CreateInstance( type ) );
							}
						}
					}
					catch ( Exception exception )
					{
						Logger.WriteException( exception );
					}
				}
			}
			catch ( BadImageFormatException exception )
			{
				Logger.WriteException( exception );
			}
			catch ( System.Reflection.ReflectionTypeLoadException exception )
			{
				Logger.WriteException( exception );
			}
			catch ( FileLoadException exception )
			{
				Logger.WriteException( exception );
			}
			catch (Exception e)
			{
				Logger.WriteException(e);
			}
		}
	}
}
