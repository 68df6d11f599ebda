using System;
using System.IO;
using System.Text.RegularExpressions;
using ZalviTro;

public class Git
{
    public Git() {}
    // The idea here is to "check" what appears in GIT as opposed to actually invoking the client.

    private static string GIT_FOLDER = ".git";
    private static string GIT_HEAD = "HEAD";
    private static string GIT_CONFIG = "config";

    static Regex remoteOriginRegex = new Regex("\\[remote \"origin\"\\]\\s*url\\s*=\\s(\\S*)");

    private static bool IsGit(string path)
    {
        return System.IO.Directory.Exists(System.IO.Path.Combine(path, GIT_FOLDER));
    }

    public static void UpdateGitFolder(string path)
    {
        // Replaces the folder name (".git" by default), not a full path. Because the field is
        // static, every later IsGit, GetRevision and GetRemoteOrigin call uses it.
        GIT_FOLDER = path;
    }

    // FindRoot because the entrypoint to the agent may not be in the
    // root of the git repo, so we have to look up the tree until
    // we get back to the root or run out of path
    public static string FindRoot(string strPath)
    {
        if (Git.IsGit(strPath))
            return strPath;

        var strParent = Path.GetDirectoryName(strPath);

        // GetDirectoryName returns null at a filesystem root. An empty result means no repository
        // was found up to the root.
        if (strParent == null || strParent.Equals(strPath))
            return "";


        return Git.FindRoot(Path.GetDirectoryName(strPath));
    }

    /// <summary>
    /// Reads root/link. If it holds "ref: refs/heads/main", it then reads root/refs/heads/main, and
    /// so on until the content is no longer a ref. Returns an empty string if any file in the chain
    /// cannot be read.
    /// </summary>
    private static string FollowSymLinks(string root, string link)
    {
        var target = "";
        try
        {
            target = System.IO.File.ReadAllText(System.IO.Path.Combine(root, link));
        }
        catch (Exception e)
        {
            RookLogger.Instance().Debug("Error reading git information from file system: %s", e);
            return target;
        }

        if (target.StartsWith("ref:"))
        {
            // need to chase the sym link

            // strip off the ref: first
            var tokens = target.Split(' ');
            if (tokens.Length > 1)
            {
                var symlink = tokens[1].Trim();

                // chase it
                // paths in the links are always '/'
                return Git.FollowSymLinks(root, symlink);
            }
        }

        // return the SHA
        return target.Trim();
    }

    /// <summary>
    /// Gives the SHA either directly from a detached HEAD or from the branch file HEAD points to.
    /// </summary>
    public static string GetRevision(string path)
    {
        // revision in .git/HEAD
        // either get the SHA or the ref which will indicate where to look -> follow those

        return Git.FollowSymLinks(System.IO.Path.Combine(path, GIT_FOLDER), GIT_HEAD);
    }

    /// <summary>
    /// Returns an empty string when the config cannot be read or has no matching origin url.
    /// </summary>
    public static string GetRemoteOrigin(string path)
    {
        string config_text = "";
        try
        {
            config_text = System.IO.File.ReadAllText(System.IO.Path.Combine(path, GIT_FOLDER, GIT_CONFIG));
        }
        catch (Exception e)
        {
            RookLogger.Instance().Debug("Error reading git config from file system: %s", e);
            return "";
        }

        var m = remoteOriginRegex.Match(config_text);
        if (m.Success && m.Groups.Count > 1)
            return m.Groups[1].Value;
        return "";
    }
}
