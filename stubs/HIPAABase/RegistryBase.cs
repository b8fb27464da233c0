// Stand-in for the base library's settings store (HIPAABase.RegistryBase): named values under HKCU\Software\HIPAAsuite\<name>.
using System.Collections.Concurrent;
using Microsoft.Win32;

namespace HIPAABase
{
    /// <summary>
    /// One registry key of the suite, created when missing. Each read and write opens the key
    /// anew, so it sees what another process or another handle wrote. Mono keeps the key under
    /// ~/.mono/registry. A missing value reads as null, false or an empty string.
    /// </summary>
    public class RegistryBase
    {
        private static readonly ConcurrentDictionary<string, RegistryBase> _instances = new ConcurrentDictionary<string, RegistryBase>();

        // Mono's registry fails when one thread closes a key another thread has open.
        private static readonly object _lock = new object();

        private readonly string _path;

        private RegistryBase(string name)
        {
            _path = @"Software\HIPAAsuite\" + name;
            Registry.CurrentUser.CreateSubKey(_path).Close();
        }

        public static RegistryBase GetInstance(string name) => _instances.GetOrAdd(name, n => new RegistryBase(n));

        public object this[string name]
        {
            get
            {
                lock (_lock)
                using (var key = Registry.CurrentUser.CreateSubKey(_path))
                {
                    return key.GetValue(name);
                }
            }
            set
            {
                lock (_lock)
                using (var key = Registry.CurrentUser.CreateSubKey(_path))
                {
                    key.SetValue(name, value);
                    // Mono writes a changed key to disk only later or at a clean exit.
                    key.Flush();
                }
            }
        }

        public bool Exists(string name) => this[name] != null;

        public string StringValue(string name) => this[name]?.ToString() ?? string.Empty;

        /// <summary>
        /// A bool is stored as its text ("True"); a number counts as true when it is not zero.
        /// </summary>
        public bool BooleanValue(string name)
        {
            var value = this[name];
            if (value is int number)
            {
                return number != 0;
            }
            return bool.TryParse(value?.ToString(), out var result) && result;
        }
    }
}
