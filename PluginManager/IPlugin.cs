using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System;

namespace PluginManager
{
    /// <summary>
    /// Contract for an add-on module that the mod manager lists, checks against the game executable
    /// and version, and installs, uninstalls or verifies in a game folder. Progress reports carry
    /// an int and a message string, and every long operation takes a cancellation token so the
    /// manager can stop it.
    /// </summary>
    public interface IPlugin
    {
        /// <summary>
        /// Plugin Name - should be unique for each plugin must be filled by developer while building the plugin.
        /// Used in GUI as plugin name.
        /// </summary>
        string getPluginName { get; }
        /// <summary>
        /// It was used in GUI as hash ->but was abondoned.
        /// </summary>
        int getPluginHashID { get; }
        /// <summary>
        /// That was used for GUI to show as tick  if plugin is installed.
        /// That was used to be injected by plugin manager.
        /// </summary>
        int getPluginState { get; }
        /// <summary>
        /// That was the icon of plugin - which is used to show if it is selectd or not.
        /// </summary>
        Image getPluginIcon { get; }
        /// <summary>
        /// It was plugin background (icon to show after double click on left side of mod manager. It could be giff file.
        /// </summary>
        Image getPluginBackgroud { get; }



        /// <summary>
        /// That could be used for resolving conflicts - ane installing other plugins.
        /// </summary>
        int getPluginID { get; }
        /// <summary>
        /// That is currently used in mod_manager - to tell how much freespace on hard disk is needed to install a plugin.
        /// </summary>
        int getRequireFreeSpaceonHDD { get; }

        /// <summary>
        /// That is specific EXE name that plugin supports.
        /// </summary>
        string getEXEname { get; }
        /// <summary>
        /// That is specific version of exe plugin supports.
        /// </summary>
        string getEXEversion { get; }
        /// <summary>
        /// That is specific version (like release number) that plugin supports.
        /// </summary>
        string getCZversion { get; }
        /// <summary>
        /// Release date of the plugin, returned as a string, so the format is whatever the plugin
        /// author chooses and nothing here parses it.
        /// </summary>
        string getReleaseDate { get; }
        /// <summary>
        /// Used to be set externaly - this could be used to read test ini files for new version of plugins
        /// For now to show a special instructions for certain candidate.
        /// </summary>
        string getInstallationInstructions { get; }
        /// <summary>
        /// Used in gui if one wants to use for certain plugins exceptions text instead of File operation (as file operations are used in plugins).
        /// </summary>
        string getInstallButtonLabel { get; }
        /// <summary>
        /// Used for unistall button text - should say uninstall.
        /// </summary>
         string getUnInstallButtonLabel { get; }
        /// <summary>
        /// Used for if one wish to have uninstall button  for exceptions.Should be string "File Verification".
        /// </summary>
        string getVerificationButtonLabel { get; }

        /// <summary>
        /// Please define an installation method :
        /// 
        /// getInstallType
        /// 0 = plugin install to x files
        /// 1 = Plugin installs to internal bundles
        /// 2= plugins installs to exe entry
        /// 3= ignore plugin.
        /// </summary>
        int getInstallType { get; }

        /// <summary>
        /// Method to execute code here before installation.
        /// 
        /// should return 0 if passed
        /// Should return -1 if cancel - cancel and exit.
        /// Should return > 1 if cancel and give some message box with error code.
        /// 
        /// call plugin.doInstall(progress, cancellationTokenSource.Token,path).Result;
        /// </summary>
        /// <returns></returns>
        Task<int> doInstall(IProgress<Tuple<int, string>> progress, CancellationToken ct,string GameRootPath);
        /// <summary>
        /// same as above.
        /// </summary>
        Task<int> doUnInstall(IProgress<Tuple<int, string>> progress, CancellationToken ct, string GameRootPath);
        /// <summary>
        /// Method to do the verification if the plugin is installed.
        /// 
        /// should return tru if passed.
        /// </summary>
        /// <returns></returns>
        Task<bool> doVerification(IProgress<Tuple<int, string>> progress, CancellationToken ct, string GameRootPath);




        /// <summary>
        /// It is used to write Plugin Read me
        /// </summary>
        string getReadMe { get; }

        /// <summary>
        /// It is used to show in GUI who made a module
        /// </summary>
        string get_Done_By_Team {get;}
    }
}
