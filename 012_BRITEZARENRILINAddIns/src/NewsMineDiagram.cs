/*
 * Marks the K-line bars that have announcements, news or ratings for the current stock, shows
 * their titles when the pointer rests on a mark, and opens a viewer for them on double-click.
 * RequestClassicNewsMines rebuilds the shared item list by chaining three remote fetches, one per
 * item type, and when the last one completes it calls SetItems and redraws the chart. SetItems
 * turns the item dates into one flag per bar and clears the GraphicsPath. DrawElement then draws a
 * diamond for each flagged bar and adds it to the path, and DrawActiveObject and the double-click
 * handler hit-test that path. A five-minute timer, started at the first Init, and the switch
 * callback both repeat the request.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics;

using BRITEZA.RENRILIN.AddIn;
using BRITEZA.RENRILIN.Controls;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.RENRILIN.Client.Common;

namespace BRITEZA.RENRILIN.AddIns
{
    class NewsMineDiagram : IDiagram
    {
        //Variables
        private KLineView chart;
        private KLineDiagram diagram;
        /// <summary>
        /// One byte per bar in kd, at the same index; 1 marks a bar whose trade date matches at
        /// least one item. It stays null when there are no items.
        /// </summary>
        private byte[] flagItems = null;
        //GraphicsPath 
        private GraphicsPath path = new GraphicsPath();
        //KLine data
        private KLineData[] kd = null;

        public NewsMineDiagram(JChart chart, KLineDiagram diagram)
        {
            this.chart = chart as KLineView;
            this.diagram = diagram;
            // A double-click opens the viewer only when it falls inside a drawn diamond whose bar
            // showed items at the last hover; the point is taken from xyStatus, not from the event
            // arguments.
            chart.MouseDoubleClick += (sender, e) =>
                {
                    if (e.Button == System.Windows.Forms.MouseButtons.Left)
                    {
                        if (kd != null && flagItems != null)
                        {
                            if (path.IsVisible(xyStatus.X, xyStatus.Y) && currentIDs != null && currentIDs.Count > 0)
                            {
                                PopUp(xyStatus.X, xyStatus.Y);
                            }
                        }
                    }
                };
            //time event
            timer = new System.Windows.Forms.Timer();
            // Started with the first request in Init, once there is a stock to reload.
            timer.Interval = 300000;//five minutes
            // Each tick reloads the lists for the stock in sd, which Init and Reset keep current.
            timer.Tick += new EventHandler(timer_Tick);
            //callback function when switch setup changed
            ClassicNewsMineManage.SwitchClicked += (sender, e) =>
            {
                // Switching an item type on or off reloads the lists for the current stock; a
                // chart not drawn yet has no stock and asks for its lists at its first Init.
                if (sd != null)
                {
                    RequestClassicNewsMines(sd);//Request data
                }
            };
        }

        System.Windows.Forms.Timer timer;

        void timer_Tick(object sender, EventArgs e)
        {
            RequestClassicNewsMines(sd);
        }
        //stock data
        StockData sd = null;

        /// <summary>
        /// Equal stock data does not trigger a request, so calling this again for the same stock
        /// leaves the loaded lists in place.
        /// </summary>
        public void Reset(StockData sd)
        {
            if (!object.Equals(this.sd, sd))
            {
                this.sd = sd;
                RequestClassicNewsMines(sd);//request data
            }
        }

        public void Init(KLineData[] kd, StockData sd, XYStatus xyStatus)
        {
            // The first Init asks for the lists and starts the timer. Later calls only take the
            // new bars and status, because the timer and Reset already cover the requests.
            if (this.sd == null)
            {
                RequestClassicNewsMines(sd);
                timer.Start();
            }
            this.sd = sd;
            // Clears the flags before SetItems rebuilds them, so flags built for an older bar
            // array are not left in place when there are no items.
            flagItems = null;
            this.kd = kd;
            this.xyStatus = xyStatus;
            SetItems();
        }

        /// <summary>
        /// Called once per visible bar. i indexes flagItems, and x is the bar's horizontal centre.
        /// </summary>
        public void DrawElement(int i, float x, float w, Style style, Graphics g)
        {
            // Draws only for known non-index stocks and only when the flags match the visible bar
            // count; otherwise the flag at i could belong to a different bar.
            if (sd != null && !sd.Get<StockInfo>().IsIndex && flagItems != null && xyStatus != null && flagItems.Length == xyStatus.Count && flagItems.Length > i)
            {
                if (flagItems[i] > 0)
                {
                    // A diamond 8 px wide and 8 px tall centred at (x, 40), which is near the top
                    // of the diagram whatever the price.
                    PointF[] p = new PointF[]{
                                              new PointF (x,36),
                                              new PointF (x-4,40),
                                              new PointF (x,44),
                                              new PointF(x+4,40)
                                            };
                    style.FillPolygon(p, Color.Red, g);
                    // The path collects every drawn diamond until SetItems resets it, and
                    // DrawActiveObject and the double-click handler hit-test against it.
                    path.AddPolygon(p);
                }
            }
        }

        private XYStatus xyStatus = null;

        /// <summary>
        /// GUIDs of the items listed at the last hover, in list order. They are rebuilt on every
        /// DrawActiveObject call, and PopUp opens the first one.
        /// </summary>
        List<string> currentIDs = null;

        public void DrawActiveObject(Action<Rectangle> getBounds, Style style, Graphics g)
        {
            if (xyStatus != null)
            {
                // A new list is made on every call, so moving the pointer off the marks leaves it
                // empty and a double-click there does nothing.
                currentIDs = new List<string>();
                int x = xyStatus.X;
                int y = xyStatus.Y;
                // The cheap bounding-box test comes first, and IsVisible then checks the actual
                // diamonds.
                if (path.GetBounds().Contains(x, y))
                {
                    if (path.IsVisible(x, y))
                    {
                        // GetIndex maps x to a bar index from the visible count N and the first
                        // visible index Offset. It returns -1 only for bounds of zero width.
                        if (diagram == null || XYUtility.GetIndex(x, xyStatus.N, xyStatus.Offset, diagram.Bounds) == -1)
                            return;
                        // The bar date becomes an eight-digit yyyyMMdd number, the same form as
                        // PDate, so it can be compared directly with each item.
                        int index = Convert.ToInt32(kd[XYUtility.GetIndex(x, xyStatus.N, xyStatus.Offset, diagram.Bounds)].GetDate().ToString("yyyyMMdd"));
                        int count = 0;
                        Font font = new Font("宋体", 10);
                        for (int i = 0; i < classicNewsMineList.ClassicNewsMines.Count; i++)
                        {
                            if (index == classicNewsMineList.ClassicNewsMines[i].PDate)
                            {
                                count++;
                                string title = classicNewsMineList.ClassicNewsMines[i].Title;
                                // Titles wider than 240 px in this font are cut to their first 14
                                // characters plus an ellipsis, so they fit the 250 px box.
                                if (g.MeasureString(title, font).Width > 240)
                                {
                                    title = "★ " + title.Substring(0, 14) + "…";
                                }
                                else
                                {
                                    title = "★ " + title;
                                }
                                Rectangle rc;
                                // Boxes open to the right of the pointer in the left half of the
                                // chart and to the left in the right half, so they stay inside the
                                // chart. Each matching item goes 15 px lower, so the third box
                                // starts at y + 50.
                                if (x < chart.Width / 2)
                                {
                                    rc = new Rectangle(x + 10, y + 20 + (count - 1) * 15, 250, 15);
                                }
                                else
                                {
                                    rc = new Rectangle(x - 10 - 250, y + 20 + (count - 1) * 15, 250, 15);
                                }

                                currentIDs.Add(classicNewsMineList.ClassicNewsMines[i].Guid);

                                // Reports each box's rectangle to the caller before painting it.
                                getBounds(rc);
                                style.FillRectangle(rc, Color.White, g);
                                style.DrawString(title, Color.Black, rc, StringAlignment.Near, font, g);
                            }
                        }
                        font.Dispose();
                    }
                }
            }
        }
        /// <summary>
        /// Pop up 
        /// </summary>
        private void PopUp(int x, int y)
        {
            // Opens the viewer on the whole list, focused on the first item shown at the last
            // hover, and owned by the chart's form.
            NewsMineView nmv = new NewsMineView(classicNewsMineList, currentIDs[0],sd.Get<StockInfo>().StockId,sd);
            nmv.Show(chart.FindForm());
        }
        /// <summary>
        /// Request the announcements, news and ratings of the stock whose switches are opened
        /// </summary>
        public void RequestClassicNewsMines(StockData stockData)
        {
            // The list is replaced before the null check, so the items of a previous stock are
            // dropped even when no new ones can be requested.
            classicNewsMineList = new ClassicNewsMineList();
            // A security the client doesn't know (no StockData) has no items to ask for.
            if (stockData == null)
                return;
            // Tables of switched-off types stay empty with zero rows, so their completion step
            // adds nothing and goes on to the next fetch.
            DataTable GongGaoDt = new DataTable();
            DataTable XinWenDt = new DataTable();
            DataTable DianPingDt = new DataTable();
            classicNewsMineList.StockID = stockData.Get<StockInfo>().StockId;
            classicNewsMineList.StockName = stockData.Get<StockInfo>().Symbol;
            // The SZSE market info supplies the OrigDate passed to all three fetches.
            BRITEZA.RENRILIN.Entity.MarketInfo mi = StockDA.Get(ExchangeType.SZSE);
            // Each fetch is started from the completion delegate of the one before it:
            // announcements first, then news, then ratings. Failures in any step are only written
            // to debug output.
            BRITEZA.RENRILIN.AddIn.Utilities.ExecuteAsync(
                delegate
                {
                    if (ClassicNewsMineManage.KGongGaoOpen)
                    {
                        try
                        {
                            GongGaoDt = chart.Remoting.RENRILINFactory.GetNewsMine().GetGongGao(stockData.Get<StockInfo>().StockId, mi.OrigDate, false);
                        }
                        catch(Exception e)
                        {
                            throw e;
                        }
                    }
                },
               delegate
               {
                   // Rows are taken only when the first row's stock ID equals the stock in sd at
                   // completion time, so a reply for a stock the user has since left is discarded.
                   // Columns are read as 0 ID, 1 name, 2 title, 3 publish time, 4 GUID.
                   if (GongGaoDt != null && GongGaoDt.Rows.Count > 0 && GongGaoDt.Rows[0][0].ToString() == sd.Get<StockInfo>().StockId)
                   {
                       foreach (DataRow dr in GongGaoDt.Rows)
                       {
                           ClassicNewsMine classicNewsMine = new ClassicNewsMine();
                           classicNewsMine.StockID = dr[0].ToString();
                           classicNewsMine.StockName = dr[1].ToString();
                           classicNewsMine.Title = dr[2].ToString();
                           // The first ten characters of the formatted time are the date, and
                           // removing the dashes gives the yyyyMMdd integer that SetItems compares
                           // with TradeDate.
                           classicNewsMine.PDate = Convert.ToInt32(Convert.ToDateTime(dr[3]).ToString("yyyy-MM-dd hh:mm:ss").Substring(0, 10).Replace("-", ""));
                           classicNewsMine.PDateTime = Convert.ToDateTime(dr[3]).ToString("yyyy-MM-dd hh:mm:ss").Substring(0, 10);
                           classicNewsMine.Guid = dr[4].ToString();
                           classicNewsMine.Type = ClassicNewsMineType.GongGao;
                           classicNewsMineList.ClassicNewsMines.Add(classicNewsMine);
                       }
                   }
                   BRITEZA.RENRILIN.AddIn.Utilities.ExecuteAsync(
                       delegate
                       {
                           try
                           {
                               if (ClassicNewsMineManage.KXinWenOpen)
                               {
                                   XinWenDt = chart.Remoting.RENRILINFactory.GetNewsMine().GetNews(stockData.Get<StockInfo>().StockId,mi.OrigDate, false);
                               }
                           }
                           catch(Exception e)
                           {
                               throw e;
                           }
                       },
                      delegate
                      {
                          if (XinWenDt != null && XinWenDt.Rows.Count > 0 && XinWenDt.Rows[0][0].ToString() == sd.Get<StockInfo>().StockId)
                          {
                              foreach (DataRow dr in XinWenDt.Rows)
                              {
                                  ClassicNewsMine classicNewsMine = new ClassicNewsMine();
                                  classicNewsMine.StockID = dr[0].ToString();
                                  classicNewsMine.StockName = dr[1].ToString();
                                  classicNewsMine.Title = dr[2].ToString();
                                  classicNewsMine.PDate = Convert.ToInt32(Convert.ToDateTime(dr[3]).ToString("yyyy-MM-dd hh:mm:ss").Substring(0, 10).Replace("-", ""));
                                  // PTime is the hour and minute in 24-hour form as an integer, so
                                  // 14:35 becomes 1435.
                                  classicNewsMine.PTime = Convert.ToInt32(Convert.ToDateTime(dr[3]).ToString("yyyy-MM-dd HH:mm:ss").Substring(11, 5).Replace(":", ""));
                                  classicNewsMine.PDateTime = Convert.ToDateTime(dr[3]).ToString("yyyy-MM-dd hh:mm:ss").Substring(0, 10);
                                  classicNewsMine.Guid = dr[4].ToString();
                                  classicNewsMine.Type = ClassicNewsMineType.XinWen;
                                  classicNewsMineList.ClassicNewsMines.Add(classicNewsMine);
                              }
                          }
                          BRITEZA.RENRILIN.AddIn.Utilities.ExecuteAsync(
                              delegate
                              {
                                  try
                                  {
                                      if (ClassicNewsMineManage.KDianPingOpen)
                                      {
                                          DianPingDt = chart.Remoting.RENRILINFactory.GetNewsMine().GetDianPing(stockData.Get<StockInfo>().StockId, mi.OrigDate, false);
                                      }
                                  }
                                  catch (Exception e)
                                  {
                                      throw e;
                                  }
                              },
                             delegate
                             {
                                 if (DianPingDt != null && DianPingDt.Rows.Count > 0 && DianPingDt.Rows[0][0].ToString() == sd.Get<StockInfo>().StockId)
                                 {
                                     foreach (DataRow dr in DianPingDt.Rows)
                                     {
                                         ClassicNewsMine classicNewsMine = new ClassicNewsMine();
                                         classicNewsMine.StockID = dr[0].ToString();
                                         classicNewsMine.StockName = dr[1].ToString();
                                         classicNewsMine.Title = dr[2].ToString();
                                         classicNewsMine.PDate = Convert.ToInt32(Convert.ToDateTime(dr[3]).ToString("yyyy-MM-dd hh:mm:ss").Substring(0, 10).Replace("-", ""));
                                         classicNewsMine.PTime = Convert.ToInt32(Convert.ToDateTime(dr[3]).ToString("yyyy-MM-dd HH:mm:ss").Substring(11, 5).Replace(":", ""));
                                         classicNewsMine.PDateTime = Convert.ToDateTime(dr[3]).ToString("yyyy-MM-dd hh:mm:ss").Substring(0, 10);
                                         classicNewsMine.Guid = dr[4].ToString();
                                         classicNewsMine.Type = ClassicNewsMineType.YanBao;
                                         classicNewsMineList.ClassicNewsMines.Add(classicNewsMine);
                                     }
                                 }
                                 // The flags are rebuilt only after the last fetch, and then the
                                 // chart is redrawn on its UI thread, through Invoke when this
                                 // runs on another thread.
                                 SetItems();
                                 if (chart != null)
                                 {
                                     if (chart.InvokeRequired)
                                     {
                                         chart.Invoke(new Draw(chart.Draw));
                                     }
                                     else
                                     {
                                         chart.Draw();
                                     }
                                 }
                             },
                             delegate(Exception eeexxx)
                             {
                                 Debug.WriteLine(eeexxx);
                             },
                             chart);
                      },
                      delegate(Exception eexx) 
                      {
                          Debug.WriteLine(eexx);
                      },
                      chart);
                },
                delegate(Exception eex)
                {
                    Debug.WriteLine(eex);
                },
                chart);
        }

        private delegate void Draw();

        /// <summary>
        /// Replaced on every request and filled in step by step by the three completion delegates.
        /// It is read by SetItems, DrawActiveObject and PopUp.
        /// </summary>
        private ClassicNewsMineList classicNewsMineList;
        /// <summary>
        /// Rebuilds the flags from the current bars and item list. An item marks only the first bar
        /// whose TradeDate equals its PDate, and an empty list sets flagItems to null so no marks
        /// are drawn. The path is cleared first, so the diamonds from the next draw are the only
        /// ones hit-tested.
        /// </summary>
        private void SetItems()
        {
            path.Reset();
            if (kd != null && kd.Length > 0)
            {
                flagItems = new byte[kd.Length];
                if (classicNewsMineList != null && classicNewsMineList.ClassicNewsMines != null && classicNewsMineList.ClassicNewsMines.Count != 0)
                {
                    foreach (ClassicNewsMine cnm in classicNewsMineList.ClassicNewsMines)
                    {
                        for (int i = 0; i < kd.Length; i++)
                        {
                            if (kd[i].TradeDate == cnm.PDate)
                            {
                                flagItems[i] = 1;
                                break;
                            }

                        }
                    }
                }
                else
                {
                    // No items means no flags, which makes DrawElement skip every bar.
                    flagItems = null;
                }
            }
        }
    }
}
