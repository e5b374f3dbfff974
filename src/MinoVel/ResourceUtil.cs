using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Globalization;

namespace MinoVel
{

    /// <summary>
    /// Helpers for resolving localized UI text.
    /// </summary>
    public static class ResourceUtil
    {
        /// <summary>
        /// Per-assembly cache of culture name to key to text, built once from CultureTextAttribute
        /// scans; assemblies loaded later get their own entry on first use.
        /// </summary>
        private static readonly ConcurrentDictionary<Assembly, IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>>> AssemblyTextOverrides =
            new ConcurrentDictionary<Assembly, IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>>>();

        /// <summary>
        /// Global runtime overrides keyed by culture name, case-insensitive; these win over
        /// attribute text at every culture level.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, string>> CultureTextOverrides =
            new ConcurrentDictionary<string, ConcurrentDictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        private sealed class ICommandTextSourceImpl : ICommandTextSource
        {
            private readonly CultureInfo culture;
            private readonly IReadOnlyList<IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>>> overrides;

            public ICommandTextSourceImpl(CultureInfo culture, IReadOnlyList<IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>>> overrides)
            {
                this.culture = culture;
                this.overrides = overrides;
            }

            /// <summary>
            /// Resolution happens on every index, so overrides set after the source was created are
            /// still seen.
            /// </summary>
            public string this[string key] =>
                key == null ? null : ResolveText(key, overrides, culture);
        }
        /// <summary>
        /// Gets the localized value of the named resource.
        /// </summary>
        /// <param name="name">Name of the resource to get.</param>
        /// <returns>Localized value or <paramref name="name"/> itself (based on the resource manager and CurrentUICulture)</returns>
        public static string GetStringOrDefault(this ResourceManager resourceManager, string name)
        {
            // Any lookup failure, such as a missing resource file, falls back to the name itself
            // rather than throwing.
            try { return resourceManager.GetString(name) ?? name; }
            catch { return name; }
        }
        /// <summary>
        /// Gets the localized value of the named resource.
        /// </summary>
        /// <param name="name">Name of the resource to get.</param>
        /// <param name="cultureInfo">The culture to return text for.</param>
        /// <returns>Localized value or <paramref name="name"/> itself (based on the resource manager and the given <paramref name="cultureInfo"/>)</returns>
        public static string GetStringOrDefault(this ResourceManager resourceManager, string name, CultureInfo cultureInfo)
        {
            // Unlike the overload without a culture, exceptions from the resource manager
            // propagate here.
            return resourceManager.GetString(name, cultureInfo) ?? name;
        }

        /// <summary>
        /// Overrides the text of a resource key for the specified culture. Pass <c>null</c> as the text
        /// to remove an existing override.
        /// </summary>
        /// <remarks>
        /// The glossary is global to the application. Cultures follow .NET fallback semantics; for example,
        /// setting "en" is also used by "en-US" unless that more specific culture has its own override.
        /// </remarks>
        /// <param name="cultureName">The culture name, for example "en" or "zh-CN".</param>
        /// <param name="key">The glossary key to override.</param>
        /// <param name="text">The replacement text, or <c>null</c> to remove the override.</param>
        public static void SetTextOverride(string cultureName, string key, string text)
        {
            if (string.IsNullOrEmpty(cultureName) || string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("CultureName and key are required.");
            }

            if (text == null)
            {
                // Removing an override for an unknown culture or key is a no-op; the empty
                // per-culture dictionary is kept.
                if (CultureTextOverrides.TryGetValue(cultureName, out var values))
                {
                    values.TryRemove(key, out _);
                }
                return;
            }

            // Keys compare ordinally while culture names compare case-insensitively, so "EN" and
            // "en" share overrides but "Save" and "save" do not.
            CultureTextOverrides.GetOrAdd(cultureName, _ => new ConcurrentDictionary<string, string>(StringComparer.Ordinal))[key] = text;
        }

        /// <summary>
        /// Gets UI text for a type or member, honoring culture-scoped attributes and glossary overrides.
        /// </summary>
        /// <param name="member">The type or member that owns the text.</param>
        /// <param name="culture">The UI culture. Current UI culture is used when <c>null</c>.</param>
        /// <returns>The resolved text, or the member name when no source is defined.</returns>
        public static string GetText(MemberInfo member, CultureInfo culture)
        {
            if (member == null)
            {
                throw new ArgumentNullException(nameof(member));
            }

            var owner = member as Type ?? member.DeclaringType;
            var assembly = owner == null ? null : owner.Assembly;
            // A member with no owning type still resolves through global overrides only.
            var resources = assembly == null ? Array.Empty<IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>>>() : new[] { GetTextOverrides(assembly) };
            return ResolveText(GetTextKey(member), resources, culture ?? CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// Generates a text source using assembly glossaries and global overrides.
        /// </summary>
        /// <param name="culture">The culture used for lookup, or current UI culture when <c>null</c>.</param>
        /// <param name="vocabTypes">Types whose assemblies can provide UI text.</param>
        /// <returns>A command text source for the selected culture.</returns>
        public static ICommandTextSource GenTextSource(CultureInfo culture, params Type[] vocabTypes)
        {
            // Null types are skipped and shared assemblies scanned once; array order sets lookup
            // priority among assemblies.
            var resources = (vocabTypes ?? Type.EmptyTypes)
                .Where(t => t != null)
                .Select(t => t.Assembly)
                .Distinct()
                .Select(GetTextOverrides)
                .ToArray();
            return new ICommandTextSourceImpl(culture ?? CultureInfo.CurrentUICulture, resources);
        }

        private static string ResolveText(string key, IReadOnlyList<IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>>> resources, CultureInfo culture)
        {
            // Walks specific to neutral cultures, for example "zh-CN" then "zh", stopping at the
            // invariant culture whose name is empty, so invariant text is never consulted.
            for (var current = culture; !string.IsNullOrEmpty(current?.Name); current = current.Parent)
            {
                // At each level the global override is checked before assembly text, so an "en"
                // override loses to "en-US" attribute text but beats "en" attribute text.
                if (CultureTextOverrides.TryGetValue(current.Name, out var values) && values.TryGetValue(key, out var overridden))
                {
                    return overridden;
                }

                foreach (var entry in resources)
                {
                    if (entry.TryGetValue(current.Name, out var cultureResources) && cultureResources.TryGetValue(key, out var text))
                    {
                        return text;
                    }
                }
            }

            // With no match the key itself is returned, which for members is the display name or
            // spaced member name.
            return key;
        }

        private static string GetTextKey(MemberInfo member)
        {
            var display = member.GetCustomAttribute<DisplayNameAttribute>(false)?.DisplayName;
            // An empty DisplayName counts as absent, falling back to the member name split into
            // words.
            return string.IsNullOrEmpty(display) ? NameUtil.SpacePascalWords(member.Name) : display;
        }

        private static IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> GetTextOverrides(Assembly assembly)
        {
            // The factory may run more than once under contention; only one result is stored, and
            // scanning is side-effect free so that is harmless.
            return AssemblyTextOverrides.GetOrAdd(assembly, asm =>
            {
                var cultureResources = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
                foreach (var type in GetTypes(asm))
                {
                    AddTextOverrides(type, cultureResources);
                    // DeclaredOnly avoids re-registering inherited members under each derived
                    // type.
                    foreach (var member in type.GetMembers(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    {
                        AddTextOverrides(member, cultureResources);
                    }
                }

                return cultureResources.ToDictionary(
                    p => p.Key,
                    p => (IReadOnlyDictionary<string, string>)p.Value,
                    StringComparer.OrdinalIgnoreCase);
            });
        }

        private static void AddTextOverrides(MemberInfo member, Dictionary<string, Dictionary<string, string>> cultureResources)
        {
            string displayKey = null;
            foreach (var attr in member.GetCustomAttributes<CultureTextAttribute>(false))
            {
                if (string.IsNullOrEmpty(attr.CultureName) || attr.Text == null)
                {
                    continue;
                }

                // An explicit Key wins; otherwise the member's display key is computed once and
                // shared by all its attributes.
                var key = attr.Key ?? (displayKey ??= GetTextKey(member));
                if (!cultureResources.TryGetValue(attr.CultureName, out var values))
                {
                    cultureResources[attr.CultureName] = values = new Dictionary<string, string>(StringComparer.Ordinal);
                }

                // TryAdd keeps the first text seen for a culture and key, so later duplicate
                // attributes or members are ignored.
                values.TryAdd(key, attr.Text);
            }
        }

        private static IEnumerable<Type> GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // Types that failed to load are dropped so text from the loadable ones is still
                // collected.
                return ex.Types.Where(t => t != null);
            }
        }
    }

}
