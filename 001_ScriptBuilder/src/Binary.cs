using System;
using System.Collections.Generic;
using System.Linq;

namespace ScriptBuilder
  {
  /// <summary>
  /// A growable byte image; each append copies the whole array.
  /// </summary>
  public class Binary
    {
    private byte[] Bytes
      {
      get;
      set;
      } = new byte[0];

    public Binary()
      {
      }

    public int Size
      {
      get
        {
        return Bytes.Length;
        }
      }

    public byte GetAt(int index)
      {
      // Reads outside the image yield 0 rather than throwing.
      if(index>=0 && index<Size) return Bytes[index];
      return 0;
      }

    public void SetAt(int index,byte value)
      {
      Bytes[index]=value;
      }

    public void GrowBy(int size)
      {
      byte[] buff=new byte[Size+size];
      Bytes.CopyTo(buff,0);
      Bytes=buff;
      }

    /// <summary>
    /// Cuts bytes off the end; removing the whole size or more leaves it empty.
    /// </summary>
    public void Remove(int size)
      {
      if(size<Size) // remove back
        {
        int nsz=Size-size;
        byte[] data=new byte[nsz];
        Array.Copy(Bytes,data,nsz);
        Bytes=data;
        }
      else Bytes=new byte[0];
      }

    public void Append(byte data)
      {
      GrowBy(1);
      Bytes[Size-1]=data;
      }

    public void Append(byte[] bytes)
      {
      int sz=Size;
      GrowBy(bytes.Length);
      bytes.CopyTo(Bytes,sz);
      }

    public void Append(char ch)
      {
      GrowBy(1);
      Bytes[Size-1]=(byte)ch;
      }

    public void Append(string chars)
      {
      byte[] buff=new byte[chars.Length];
      int ct=0;
      foreach(char c in chars) // replace non Latin-1
        {
        // Characters above 255 become spaces, so every character is one byte.
        if(c<=255) buff[ct++]=(byte)c;
        else buff[ct++]=(byte)' '; // space
        }
      Append(buff);
      }

    public void Append(Binary other)
      {
      Append(other.Bytes);
      }

    /// <summary>
    /// Formats the image as comma-separated hex bytes, framesize per row; only the last row loses
    /// its trailing comma.
    /// </summary>
    public string[] ToHexCode(int framesize=16)
      {
      string code=string.Empty;
      List<string> list=new List<string>();

      int offs=0;
      int fs=0;
      while(offs<Size) // assume output image
        {
        byte data=GetAt(offs++);
        code+=string.Format("0x{0:X2},",data);
        fs++;
        if(fs==framesize)
          {
          if(offs==Size) list.Add(code.Trim(',')); // cut last ','
          else list.Add(code);
          fs=0;
          code="";
          }
        }

      if(code!=string.Empty) list.Add(code.TrimEnd(','));
      return list.ToArray();
      }

    /// <summary>
    /// Writes Intel HEX data records of up to framesize bytes; a nonzero start address is moved up
    /// to the next 16-byte boundary, so 0x1234 starts at 0x1240, and 0x1240 at 0x1250.
    /// </summary>
    public string[] ToIntelHex(int address=0,int framesize=32)
      {
      List<string> list=new List<string>();
      // Number of the 64 KB segment the start address lies in; each wrap past 0xFFFF adds one.
      int fragment=address/65536;
      int offset=0;

      address&=0xffff;
      if(address>0) address+=0x10-(address%0x10); // start at next 0x10 boundary

      while(offset<Size)
        {
        // :llhhllttdd...cc
        // ll	data record byte count
        // hhll offset or pointer
        // tt	record type A:
        //		00 data
        //		01 end (dd=empty)
        //		02 nnnn= pointer
        // dd...	data bytes
        // cc checksum 256-sum%256

        // A record ends at the 64 KB boundary, so the next one starts the new segment.
        int sz=Math.Min(Math.Min(Size-offset,framesize),0x10000-(address&0xffff));
        // The checksum covers the byte count and both address bytes; the record type 00 adds
        // nothing.
        int sum=sz+(address>>8)+(address&0xff);
        string dst="";

        // On reaching 64 KB, and before the first record of a start above the first 64 KB, a type
        // 02 segment record is written first; segment n gives base n<<12, e.g. 1 gives 0x1000.
        if(address==0x10000 || (offset==0 && fragment>0))
          {
          int hi=(fragment+=address>>16)<<12;
          int pp=4+(hi>>8)+(hi&0xff);
          pp=((256-(pp%256))&0xff);
          list.Add(string.Format(":02000002{0:X4}{1:X2}",hi,pp));
          }
        for(int ix=0;ix<sz;ix++)
          {
          byte data=Bytes[offset+ix];
          string ds=string.Format("{0:X2}",data);
          dst+=ds;
          sum+=data;
          }

        address&=0xffff;
        // Two's complement of the byte sum, so all record bytes add to 0 mod 256.
        sum=((256-(sum%256))&0xff);            
        list.Add(string.Format(":{0:X2}{1:X4}00{2}{3:X2}",sz,address,dst,sum));

        address+=sz;
        offset+=sz;
        }
      return list.ToArray();
      }
    }
  }
