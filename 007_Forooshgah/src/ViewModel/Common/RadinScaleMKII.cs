/*
 * Links the shop to a networked Radin scale through the MKII.Net NetworkManager, which the
 * constructor initializes. Connect loads the stored RadinScaleSetting, chooses the saved or the
 * given address, registers a workstation and subscribes to its status, invoice and PLU-progress
 * events. Status 2 marks the link up and saves the network settings, and status 1 marks it down.
 * Invoices are passed to the context captured in Connect and become KalaSelected events by
 * matching PLU ids to product codes. SendKalasToScale pushes products to the first scale one at a
 * time.
 */
using MKII.Net;
using System;
using System.Collections.Generic;
using System.Windows;
using Mercury.Framework;
using System.Linq;
using Forooshgah.UIModel;
using Forooshgah.Helper;
using System.Collections.ObjectModel;
using System.Threading;

namespace Forooshgah.ViewModel.Common
{
  public class RadinScaleMKII
  {
    /// <summary>
    /// This is static, so it holds the last status that ws_StatusChanged saw from any workstation.
    /// </summary>
    public static bool radinConnected = false;

    private RadinScaleSetting CurrentRadinScaleSettings;
    string IP;
    int Port;
    string ComPort;
    public event Action<Kala, decimal> KalaSelected = delegate { };
    public event Action<int> WeightReceived = delegate { };
    private Workstation ws;
    private int Scale_WorkstationNo = 0;
    // The context of the thread that connects (the UI thread), to which receipts are handed.
    private SynchronizationContext uiContext;
    
    private static RadinScaleMKII instance;

    /// <summary>
    /// Creates the shared instance on first access, and later reads return the same object.
    /// </summary>
    public static RadinScaleMKII GetInstance
    {
      get {
        if (instance is null)
        {
          instance = new RadinScaleMKII();
        }
        return instance;
      }

    }
    public RadinScaleMKII()
    {

      NetworkManager.Init(3000);
    }

    public void Connect(string ip = null, int  port = 0)
    {
      // Reset before registering; it becomes 1 only when AddWorkstation returns OK.
      Scale_WorkstationNo = 0;
      // Captured so that ws_InvoiceReceived can hand receipts back, so Connect must be called on
      // the UI thread. On a thread without a context, Current is null and the later Send cannot
      // run.
      uiContext = SynchronizationContext.Current;
      using (var session = new SessionHandler())
      {
        CurrentRadinScaleSettings = session.Session.GetUserSettings<RadinScaleSetting>();
      }
      // A null ip means the saved settings are used. An explicit ip is used with the given port,
      // even when port is left at 0.
      if (ip == null)
      {
        IP = CurrentRadinScaleSettings.ServerIP;
        Port = CurrentRadinScaleSettings.PortNumber;
      }
      else
      {
        IP = ip;
        Port = port;
      }
      MKII.Net.CommandResult retVal = NetworkManager.AddWorkstation(IP, Port, ref ws);

      // Event handlers are wired only on OK. ALREADY_ACTIVE only shows a message, and any other
      // result does nothing.
      if (retVal == MKII.Net.CommandResult.OK)
      {
        PersianRadWindow.Message("ارتباط با ترازوی رادین برقرار شد");
        ws.StatusChanged += ws_StatusChanged;
        ws.InvoiceReceived += ws_InvoiceReceived;
        ws.SendingPluProgressChanged += ws_SendingPluProgressChanged;
        Scale_WorkstationNo += 1;
      }
      else
        if (retVal == MKII.Net.CommandResult.ALREADY_ACTIVE)
      {
        PersianRadWindow.Message("ارتباط با ترازوی رادین برقرار است");
      }
    }

    void ws_StatusChanged(MKII.Net.Workstation ws, byte status)
    {
      switch (status)
      {
        // Status 2 sets the shared flag and persists the current IP and Port as the network
        // settings.
        case 2:
          radinConnected = true;
          // Invoke blocks until the UI dispatcher has shown the message, because the workstation
          // raises this event from its own thread.
          Application.Current.Dispatcher.Invoke((Action)(() =>
          {
            PersianRadWindow.Message("ارتباط با ترازوی رادین برقرار شد");
            SaveRadinSettingNetwork();
          }));
          SaveRadinSettingNetwork();
          break;        
        case 1:
          radinConnected = false;
          Application.Current.Dispatcher.Invoke((Action)(() =>
          {
            PersianRadWindow.Message("ارتباط با ترازوی رادین قطع شد");
          }));
          break;
      }
    }

    void ws_SendingPluProgressChanged(Workstation ws, int percent)
    {

    }

    void ws_InvoiceReceived(Workstation ws, InvoiceHeader header, IList<InvoiceDetail> details)
    {
      // Send runs the lookup synchronously on the captured context. KalaSelected handlers
      // therefore run there, and this callback waits for them.
      uiContext.Send(_ =>
      {
        foreach (var item in details)
        {
          // Matches the scale's PLU id against the product Code; lines with no matching product
          // are skipped without notice.
          var Kala = ForooshgahContext.Kala.FirstOrDefault(kala => kala.Code == item.PluId);
          if (Kala != null)
            KalaSelected(Kala, item.Amount);
        }
      }, null);
    }

    /// <summary>
    /// Copies IP and Port into the settings that Connect loaded, so Connect must run first. An
    /// invalid result is reported through SaveError but is still saved.
    /// </summary>
    public void SaveRadinSettingNetwork()
    {
      CurrentRadinScaleSettings.Network = true;
      CurrentRadinScaleSettings.ServerIP = IP;
      CurrentRadinScaleSettings.PortNumber = Port;
      CurrentRadinScaleSettings.Validate();
      if (!CurrentRadinScaleSettings.IsValid)
        PersianRadWindow.SaveError(CurrentRadinScaleSettings);

      using (var session = new SessionHandler())
      {
        session.Session.SaveUserSettings(CurrentRadinScaleSettings);
        session.Session.Flush();
      }
    }

    /// <summary>
    /// Sends each product as one PLU to the scale at index 0 and returns false at the first non-OK
    /// result, leaving the earlier products on the scale. For example, with three products where
    /// the second fails, only the first is sent.
    /// </summary>
    public bool SendKalasToScale(ObservableCollection<Kala> selectedKalas)
    {
      try
      {
        List<Plu> kalaslist = new List<Plu>();

        foreach (var kala in selectedKalas)
        {
          var obPlu = new Plu
          {
            Memory = kala.ShomarehHafezehTarazo,
            Name = kala.Onvan,
            UnitPrice = (int)kala.GheymatForoosh,
            Unit = (byte)65,
            Id = Convert.ToInt32(kala.Code),
          };
          var result = NetworkManager.GetScaleByIndex(0).SendPluSingle(obPlu);
          if (result != MKII.Net.CommandResult.OK)
            return false;

          Thread.Sleep(400);
          kalaslist.Add(obPlu);
        }

        return true;
      }
      catch (Exception e)
      {

        Console.WriteLine(e);
        // Logs the exception to the console and rethrows it, so library failures reach the caller
        // as exceptions rather than as false.
        throw;
      }
    }
  }
}
