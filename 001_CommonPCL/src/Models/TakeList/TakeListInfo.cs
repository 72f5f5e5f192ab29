  /*
   * Keeps the ordered list of takes mirrored from the device. Slot 0 holds the next (recording)
   * take, slot 1 the current take, and slots from 2 onward hold takes whose handles come from the
   * device's handle array. Init creates the two fixed slots with zero handles. AddTakeList reuses,
   * appends or trims Take objects only from index 2 on, so both fixed slots survive every update,
   * which NextTake and CurrentTake depend on. Lookups by handle or by index read the same list.
   */
  using System;
  using System.Collections.Generic;
  using WingmanX.Models.CLink;
  using WingmanX.Models.CLink.Commands.SetCommands;
  using WingmanX.Models.CLink.Packets;

  namespace WingmanX.Models.TakeList
  {
      public class TakeListInfo
      {
          public const int MaxTakes = 52;
          public const int NextTakeIndex = 0;
          public const int CurrentTakeIndex = 1;
          private readonly ICLinkCommands packetSender;
          private readonly List<Take> Takes = new List<Take>(MaxTakes);

          public TakeListInfo(ICLinkCommands packetSender)
          {
              this.packetSender = packetSender;
              Init();
          }

          public bool IsValidHandles { get; set; }

          /// <summary>
          /// Holds the length of the last handle array, not Takes.Count; after Init it is 1 while
          /// two slots exist.
          /// </summary>
          public int Count { get; set; }

          public Take NextTake()
          {
              return Takes[NextTakeIndex];
          }

          public Take CurrentTake()
          {
              return Takes[CurrentTakeIndex];
          }

          private void Init()
          {
              // Both fixed slots start with handle 0, so their sending setters stay local until a
              // real handle arrives.
              AddTake(UInt32.MinValue);
              AddTake(UInt32.MinValue);
              GetTakeByIndex(NextTakeIndex).IsNextTake = true;
              IsValidHandles = false;
              Count = 1;
          }

          public void Reset()
          {
              // A one-element array trims the list back to the two fixed slots and sets Count to
              // 1. IsValidHandles is cleared afterwards because AddTakeList sets it to true.
              uint[] handles = {0};
              AddTakeList(handles);
              IsValidHandles = false;
          }

          private void AddTake(uint handle)
          {
              if (Count < MaxTakes)
              {
                  Takes.Add(new Take(handle, packetSender));
              }
          }

          public void AddTakeList(uint[] handles)
          {
              // Entries 0 and 1 are skipped, so the fixed slots keep their Take objects and
              // handles.
              for (int i = 2; i < handles.Length; ++i)
              {
                  if (i < Takes.Count)
                  {
                      Take modTake    = Takes[i];
                      // Flags are cleared so nothing received under the old handle counts as
                      // received for the new one.
                      modTake.UpdateFlags = 0;
                      modTake.TakeHandle  = handles[i];
                  }
                  else
                  {
                      AddTake(handles[i]);
                  }
              }

              Count = handles.Length;
              IsValidHandles = true;

              if (handles.Length < Takes.Count)
              {
                  if (Takes.Count > 2)
                  {
                      // Keeps max(2, handles.Length) takes. For example, with 6 takes and 4
                      // handles, indices 4 and 5 are removed; with 1 handle, everything past the
                      // two fixed slots is removed.
                      int i = (handles.Length < 2) ? 2 : Count;
                      Takes.RemoveRange(i, Takes.Count - i);
                  }
              }
          }

          private void AddRecordTake()
          {
              Take newRecordTake = NextTake();
              // The new next take gets the old handle plus 1 and is inserted at slot 0, which
              // pushes the old next take into slot 1, where CurrentTake finds it.
              Take newNextTake   = new Take(newRecordTake.TakeHandle + 1, packetSender) {IsNextTake = true};

              Takes.Insert(NextTakeIndex, newNextTake);

              newRecordTake.IsNextTake = false;
              newRecordTake.ClearUpdateFlags();
          }

          public Take GetTakeByHandle(uint handle)
          {
              Take take = null;
              // Returns the first match, so handle 0 matches a placeholder fixed slot.
              foreach (Take t in Takes)
              {
                  if (handle == t.TakeHandle)
                  {
                      take = t;
                      break;
                  }
              }

              return take;
          }

          public Take GetTakeByIndex(int index)
          {
              if (index >= Takes.Count) return null;
              return Takes[index];
          }

          public int GetIndex(uint handle)
          {
              int index = -1;
              // Unlike GetTakeByHandle, handle 0 is never matched here and returns -1.
              if (handle != 0)
              {
                  for (int i = 0; i < Takes.Count; ++i)
                  {
                      if (handle == Takes[i].TakeHandle)
                      {
                          index = i;
                          break;
                      }
                  }
              }

              return index;
          }
      }
  }
