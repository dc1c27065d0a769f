/*
 * Keeps a source file as a list of Line objects numbered from 1, filled by LoadFromFile. FileName
 * returns the stored name with the on-disk casing of each path part.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ScriptBuilder
  {
  public class Module:List<Line>
    {
    public int LineCount
      {
      get;
      private set;
      } = 0;

    private string Filename=null;

    public Module(string filename=null)
      {
      FileName=filename;
      }

    /// <summary>
    /// For an existing path, recurses up to the root and rebuilds the path from the name the file
    /// system reports for each part. The root is upper-cased, and a path that does not exist is
    /// returned unchanged.
    /// </summary>
    private string GetExactFilename(string filename)
      {
      if(File.Exists(filename) || Directory.Exists(filename))
        {
        DirectoryInfo di=new DirectoryInfo(filename);
        DirectoryInfo parent=di.Parent;
        if(parent!=null)
          {
          FileSystemInfo[] fsi=parent.GetFileSystemInfos(di.Name);
          string path=GetExactFilename(parent.FullName);
          return Path.Combine(path,fsi[0].Name);
          }
        else
          {
          return di.Name.ToUpper();
          }
        }
      return filename;
      }

    public string FileName
      {
      get
        {
        return GetExactFilename(Filename);
        }
      private set
        {
        Filename=value;
        }
      }

    public string PathName
      {
      get
        {
        return Path.GetDirectoryName(FileName);
        }
      }

    public string ShortFileName
      {
      get
        {
        return Path.GetFileName(FileName);
        }
      }

    /// <summary>
    /// Removes the line at index and each line after it, up to an else or endif at depth 0. That
    /// else is removed too, but that endif is kept. Ifdef and ifndef raise the depth, and a nested
    /// endif lowers it. So starting at an ifdef drops its body and its else but keeps the else
    /// branch.
    /// </summary>
    public void RemoveBlock(int index)
      {
      int nested=0;
      while(index<Count)
        {
        RemoveAt(index);
        if(index<Count)
          {
          Line line=this[index];
          if(line.IsIfdef || line.IsIfndef)
            {
            nested++;
            }
          else
            {
            if(line.IsElse && nested==0)
              {
              RemoveAt(index);
              break;
              }
            if(line.IsEndif && nested--==0) break;
            }
          }
        }
      }

    /// <summary>
    /// Uses the stored name when none is given. Lines are appended to any already held, and
    /// LineCount is set to this file's count alone. Returns false if the file is missing or reading
    /// throws.
    /// </summary>
    public bool LoadFromFile(string filename=null)
      {
      if(filename==null) filename=FileName;
      if(File.Exists(filename))
        {
        try
          {
          string[] lines= File.ReadAllLines(filename);

          int nr=1;
          foreach(string line in lines) // add to output
            {
            Line ln=new Line(this,line,nr++);
            Add(ln);
            }

          LineCount=lines.Length;
          FileName=filename;

          return true; // success
          }
        catch(Exception)
          {
          }
        }
      return false;
      }
    }
  }
