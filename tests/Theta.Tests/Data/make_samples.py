#!/usr/bin/env python3
"""Writes the sample topography exams used by ReadOcularExamTests (run from this folder).

Every sample is the exact sag (mm, 0 at the apex, negative outward) of a conic or biconic surface
    z = -(cx x^2 + cy y^2) / (1 + sqrt(1 - (1+Qx) cx^2 x^2 - (1+Qy) cy^2 y^2)),  c = 1/R,
written with 5 decimals. Axial radius of a conic at height r: sqrt(R^2 - Q r^2).
"""
import math, os

def sag(x, y, rx, ry, qx, qy):
    cx, cy = 1 / rx, 1 / ry
    return -(cx * x * x + cy * y * y) / (1 + math.sqrt(1 - (1 + qx) * cx * cx * x * x - (1 + qy) * cy * cy * y * y))

RINGS = [0.25 * (i + 1) for i in range(24)]          # 0.25 .. 6.0 mm
MERID = 36                                           # every 10 degrees, from +x counterclockwise

def ring_lines(rx, ry, q, prefix, value=None, comma=False):
    out = []
    for r in RINGS:
        vals = []
        for m in range(MERID):
            t = 2 * math.pi * m / MERID
            v = value(r) if value else sag(r * math.cos(t), r * math.sin(t), rx, ry, q, q)
            vals.append("%.5f" % v)
        line = "%g;" % r + ";".join(vals)
        out.append(prefix + (line.replace(".", ",") if comma else line))
    return out

os.makedirs("Medmont", exist_ok=True)
mxf = ["[Patient]", "FirstName=Ann", "LastName=Ring", "ID=MM-0001", "DOB=1985-06-15",
       "[Exam]", "Eye=OD", "Date=2024-03-01 09:30:00", "Meridians=%d" % MERID,
       "Keratometry=44.41;90;43.27;180", "Prescription=-2.00;-0.75;180"]
mxf += ring_lines(7.8, 7.6, -0.2, "Ring=")            # toric: flat 7.8 mm along x, steep 7.6 mm along y
mxf += ["[Exam]", "Eye=OS", "Date=2024-03-01 09:34:00", "Meridians=%d" % MERID]
mxf += ring_lines(7.5, 7.5, -0.2, "Ring=")            # conic R 7.5 mm, Q -0.2, no K, no Rx
open("Medmont/sample.mxf", "w").write("\n".join(mxf) + "\n")

os.makedirs("Pentacam", exist_ok=True)
grid = [-6.5 + 0.5 * i for i in range(27)]
pc = ["Last Name;Grid", "First Name;Bert", "Patient ID;PC-0002", "Date of Birth;1979-11-02",
      "Exam Eye;Left", "Exam Date;2024-02-20", "Exam Time;14:05:00",
      ";" + ";".join(("%g" % x).replace(".", ",") for x in grid)]
for y in reversed(grid):
    cells = ["" if math.hypot(x, y) > 6.5 else ("%.5f" % sag(x, y, 7.6, 7.6, -0.25, -0.25)).replace(".", ",") for x in grid]
    pc.append(("%g" % y).replace(".", ",") + ";" + ";".join(cells))
open("Pentacam/GRID_BERT_OS_20240220_ELE_MAPMATRIX.CSV", "w").write("\n".join(pc) + "\n")

os.makedirs("Oculus", exist_ok=True)
open("Oculus/Cornea_F.OD", "w").write("\n".join(ring_lines(8.0, 8.0, -0.2, "")) + "\n")
open("Oculus/CURVAT.OD", "w").write("\n".join(ring_lines(0, 0, 0, "", value=lambda r: math.sqrt(64 + 0.2 * r * r))) + "\n")
open("Oculus/Patient.txt", "w").write("LastName=Placido\nFirstName=Cora\nID=OC-0003\nDOB=15/06/1985\n")
open("Oculus/Export.csv", "w").write("ExamDate;2024-01-10 11:00:00\nK1;42.19\nK1Axis;180\nK2;42.19\nK2Axis;90\n")
