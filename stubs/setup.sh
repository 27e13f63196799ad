#!/bin/sh
# Stand-in for the host's installer: writes the registry keys that the installer writes on Windows.
# HKLM\SOFTWARE\JTX (Constants.LOCALMACHINE_JTX_KEY), value ConnectionPath (Constants.CONNPATH_KEY):
# the connection-file directory; and HKCU\Environment, where /register puts the default connection.
# Mono keeps HKLM under /etc/mono/registry, so run it as root.
csharp -e 'Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\JTX").SetValue("ConnectionPath", "%HOME%/JTX/Connections"); Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Environment");' >/dev/null
