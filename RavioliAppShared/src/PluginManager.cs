using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Ravioli.AppShared
{
	/// <summary>
	/// Base class of the plug-in managers: finds the plug-in classes in the program's folder.
	/// </summary>
	public abstract class PluginManager
	{
		/// <summary>
		/// Finds the plug-ins that this manager handles.
		/// </summary>
		public abstract void EnumeratePlugins();

		/// <summary>
		/// Puts a period in front of an extension that has none ("png" gives ".png").
		/// </summary>
		/// <param name="extension">The extension.</param>
		/// <returns>The extension with its period.</returns>
		public string EnsurePeriod(string extension)
		{
			return extension.StartsWith(".") ? extension : "." + extension;
		}

		/// <summary>
		/// Creates one instance of every plug-in class that implements <typeparamref name="T"/>.
		/// </summary>
		/// <typeparam name="T">The plug-in contract.</typeparam>
		/// <returns>The instances.</returns>
		protected static List<T> CreatePlugins<T>() where T : class
		{
			List<T> plugins = new List<T>();
			foreach (Type type in GetPluginTypes()) {
				if (typeof(T).IsAssignableFrom(type)) {
					plugins.Add((T)Activator.CreateInstance(type));
				}
			}
			return plugins;
		}

		/// <summary>
		/// Creates a mapping that describes a plug-in.
		/// </summary>
		/// <typeparam name="T">Type of the mapping.</typeparam>
		/// <param name="typeName">The plug-in's type name.</param>
		/// <param name="extensions">The plug-in's extensions.</param>
		/// <param name="plugin">The plug-in instance, disposed if it is disposable.</param>
		/// <returns>The mapping.</returns>
		protected static T CreateMapping<T>(string typeName, string[] extensions, object plugin) where T : PluginMapping, new()
		{
			T mapping = new T();
			mapping.TypeName = typeName;
			mapping.Extensions = extensions;
			mapping.PluginType = plugin.GetType();
			IDisposable disposable = plugin as IDisposable;
			if (disposable != null) {
				disposable.Dispose();
			}
			return mapping;
		}

		/// <summary>
		/// Sorts mappings by type name.
		/// </summary>
		/// <typeparam name="T">Type of the mappings.</typeparam>
		/// <param name="mappings">The mappings.</param>
		/// <returns>The sorted mappings.</returns>
		protected static T[] Sort<T>(List<T> mappings) where T : PluginMapping
		{
			mappings.Sort(delegate(T a, T b) { return string.Compare(a.TypeName, b.TypeName, StringComparison.OrdinalIgnoreCase); });
			return mappings.ToArray();
		}

		/// <summary>
		/// Finds the mapping that has an extension, ignoring case.
		/// </summary>
		/// <typeparam name="T">Type of the mappings.</typeparam>
		/// <param name="mappings">The mappings to search.</param>
		/// <param name="extension">The extension with its period.</param>
		/// <returns>The mapping, or <c>null</c> if none has the extension.</returns>
		protected static T FindByExtension<T>(T[] mappings, string extension) where T : PluginMapping
		{
			foreach (T mapping in mappings) {
				foreach (string mappingExtension in mapping.Extensions) {
					if (string.Compare(mappingExtension, extension, StringComparison.OrdinalIgnoreCase) == 0) {
						return mapping;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gets every public non-abstract class with a public parameterless constructor in
		/// the assemblies of the program's folder. Files that are no .NET assembly or whose
		/// types cannot be loaded are skipped.
		/// </summary>
		/// <returns>The classes.</returns>
		private static List<Type> GetPluginTypes()
		{
			lock (typeof(PluginManager)) {
				if (pluginTypes == null) {
					pluginTypes = new List<Type>();
					string folder = Path.GetDirectoryName(typeof(PluginManager).Assembly.Location);
					string[] files = Directory.GetFiles(folder, "*.dll");
					Array.Sort(files, StringComparer.Ordinal);
					foreach (string file in files) {
						try {
							foreach (Type type in Assembly.LoadFrom(file).GetExportedTypes()) {
								if (type.IsClass && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null) {
									pluginTypes.Add(type);
								}
							}
						} catch (Exception) {
							// Not a .NET assembly, or its types cannot be loaded.
						}
					}
				}
				return pluginTypes;
			}
		}

		/// <summary>
		/// The classes found in the program's folder, once per process.
		/// </summary>
		private static List<Type> pluginTypes;
	}

	/// <summary>
	/// Describes a plug-in.
	/// </summary>
	public class PluginMapping
	{
		/// <summary>
		/// Gets or sets the name of the format.
		/// </summary>
		public string TypeName { get; set; }

		/// <summary>
		/// Gets or sets the file extensions of the format.
		/// </summary>
		public string[] Extensions { get; set; }

		/// <summary>
		/// Gets or sets the class of the plug-in.
		/// </summary>
		public Type PluginType { get; set; }
	}

	/// <summary>
	/// Describes an archive plug-in or a game viewer.
	/// </summary>
	public class ArchivePluginMapping : PluginMapping
	{
		/// <summary>
		/// Gets or sets whether the plug-in needs a root directory (true for game viewers).
		/// </summary>
		public bool NeedsRootDirectory { get; set; }
	}

	/// <summary>
	/// Describes an image plug-in.
	/// </summary>
	public class ImagePluginMapping : PluginMapping
	{
	}
}
